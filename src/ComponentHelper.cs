using System;
using System.Collections;
using System.Collections.Generic;
using log4net;
using Selletec.ErpLink.Common;
namespace Selletec.ErpLink.VismaGlobal
{
    /// <summary>
    /// Visma business components common methods
    /// </summary>
    public class ComponentHelper
    {
        /// <summary>
        /// Assembly-qualified name, e.g. "Customer_Properties" becomes
        /// "RG_SRVLib.Customer_Properties,Interop.RG_SRVLib", so the type resolves only if that
        /// assembly can be loaded by name.
        /// </summary>
        private const string QUALIFIED_ENUM_NAME_FORMAT = "RG_SRVLib.{0},Interop.RG_SRVLib";
        /// <summary>
        /// Cache from enum name to Type, shared across all callers and guarded by its SyncRoot.
        /// </summary>
        private static readonly Hashtable _enumHash = new Hashtable();
        
        /// <summary>
        /// Gets enum type with name
        /// </summary>
        /// <param name="enumName">name of enum</param>
        /// <returns>enum Type</returns>
        public static Type GetEnumType(string enumName)
        {
            var qualifiedName = string.Format(QUALIFIED_ENUM_NAME_FORMAT, enumName);
            
            //locks enum cache
            lock (_enumHash.SyncRoot)
            {
                //retrieves enum Type
                var fieldEnum = (Type)_enumHash[enumName];

                //adds to cache if necessary
                if (fieldEnum == null)
                {
                    // throwOnError is false, so a missing type comes back as null and is reported
                    // together with a non-enum type below.
                    fieldEnum = Type.GetType(qualifiedName, false, true);
                    if (fieldEnum == null || !fieldEnum.IsEnum)
                    {
                        throw new ApplicationException(string.Format("Could not find emum '{0}'", qualifiedName));
                    }
                    // Check and Add stay inside one lock; Hashtable.Add throws on a duplicate key
                    // if two callers race to add the same name.
                    _enumHash.Add(enumName, fieldEnum);
                }

                return fieldEnum;
            }
        }

        /// <summary>
        /// Gets the visma enum value
        /// </summary>
        /// <param name="enumName">Name of the field enum.</param>
        /// <param name="fieldName">Name of the field within enum.</param>
        /// <returns></returns>
        /// <exception cref="System.ApplicationException">Could not find value '{0}' in enum '{1}'</exception>
        public static Enum ParseFieldEnum(string enumName, string fieldName)
        {
            return ParseFieldEnum(GetEnumType(enumName), fieldName);
        }

        /// <summary>
        /// Parses the Visma enum value
        /// </summary>
        /// <param name="fieldEnum">Type of field enum.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns></returns>
        /// <exception cref="System.ApplicationException">Could not find value '{0}' in enum '{1}'</exception>
        public static Enum ParseFieldEnum(Type fieldEnum, string fieldName)
        {
            try
            {
                // Parsing ignores case; an unknown name surfaces as ApplicationException with the
                // enum name instead of ArgumentException.
                return (Enum) Enum.Parse(fieldEnum, fieldName, true);
            }
            catch (ArgumentException e)
            {
                throw new ApplicationException(string.Format("Could not find value '{0}' in enum '{1}'", fieldName, fieldEnum.Name), e);
            }
        }

        /// <summary>
        /// Finds the specified filter.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="orderExpression">The order expression.</param>
        /// <param name="searchMethod">The search method.</param>
        /// <returns></returns>
        public static bool Find(IComponentProvider provider, Filter filter, string orderExpression, SearchMethod searchMethod)
        {
            // The order is set before any fetch so that it applies to the filter search and to
            // first/last alike.
            if (orderExpression != null)
            {
                provider.bcSetOrderStr(orderExpression);
            }
            // A non-empty filter takes precedence and searchMethod is then ignored.
            if (!Filter.IsNullOrEmpty(filter))
            {
                return FindByFilter(provider, filter);
            }

            // A return code of 0 means found. Any searchMethod other than FetchLast or FetchFirst
            // returns false without fetching.
            return searchMethod == SearchMethod.FetchLast ? provider.bcFetchLast(0) == 0 : searchMethod == SearchMethod.FetchFirst && provider.bcFetchFirst(0) == 0;
        }

        /// <summary>
        /// Finds by filter.
        /// </summary>
        /// <param name="component">The component.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public static bool FindByFilter(IComponentProvider component, Filter filter)
        {
            var fields = SetFields(component, filter);
            return component.bcFetchEqualEx(fields.ToArray(), 0) == 0;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="fullFieldName">Full name of the field.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">fullFieldName</exception>
        /// <exception cref="System.ApplicationException">Error in name '{0}', expected name in format &lt;enum&gt;.&lt;item&gt;</exception>
        public static object GetValue(IComponentProvider provider, string fullFieldName)
        {
            if (fullFieldName == null) throw new ArgumentNullException("fullFieldName");

            var parsedName = fullFieldName.Split('.');
            // Exactly one dot is required, e.g. "Customer_Properties.Name"; "Name" or "A.B.C" is
            // rejected.
            if (parsedName.Length != 2)
                throw new ApplicationException(string.Format("Error in name '{0}', expected name in format <enum>.<item>", fullFieldName));

            var field = ParseFieldEnum(parsedName[0], parsedName[1]);

            return GetValue(provider, field);
        }

        /// <summary>
        /// Gets the visma value
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>current value of the field</returns>
        /// <exception cref="System.ArgumentNullException">provider</exception>
        public static object GetValue(IComponentProvider provider, Enum fieldName)
        {
            return provider == null ? throw new ArgumentNullException("provider") : provider.bcGetValue(Convert.ToInt32(fieldName));
        }

        /// <summary>
        /// Fetches the next.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">provider</exception>
        public static bool FetchNext(IComponentProvider provider)
        {
            return provider == null ? throw new ArgumentNullException("provider") : provider.bcFetchNext(0) == 0;
        }

        /// <summary>
        /// Fetches the previous.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">provider</exception>
        public static bool FetchPrevious(IComponentProvider provider)
        {
            return provider == null ? throw new ArgumentNullException("provider") : provider.bcFetchPrevious(0) == 0;
        }

        private static List<int> SetFields(IComponentProvider provider, Filter filter)
        {
            // Each filter value is written into the component before the fetch, and field ids keep
            // the filter's item order.
            var fields = new List<int>(filter.Items.Count);
            foreach (var filterItem in filter.Items)
            {
                provider.bcSetValueFromStr(filterItem.FieldId, filterItem.Value);
                fields.Add(filterItem.FieldId);
            }
            return fields;
        }

    }
}
