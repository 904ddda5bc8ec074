using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using log4net;
using Selletec.ErpLink.Contracts;

namespace Selletec.ErpLink.VismaGlobal
{
    /// <summary>
    /// Handles import of a single component
    /// </summary>
    public class ComponentImporter
    {
        #region constants
        private const string ENUM_ATTRIBUTE_NAME = "enum";
        private const string UNIQUE_KEY_ATTRIBUTE_NAME = "uniqueKey";
        private const string VELROZA_KEY_ATTRIBUTE_NAME = "velrozaKey";
        private const string VARIABLE_ATTRIBUTE_NAME = "variable";
        private const string VALUE_OF_KEY_ATTRIBUTE_NAME = "valueOfKey";
        private const string IF_EXISTS_ATTRIBUTE_NAME = "ifExists";
        private const string CLEAN_ATTRIBUTE_NAME = "clean";
        private const string SKIP_ERROR_ATTRIBUTE_NAME = "skipError";
        private const string SKIP_UPDATE_ATTRIBUTE_NAME = "skipUpdate";
        private const string CAN_CREATE_ATTRIBUTE_NAME = "canCreate";
        private const string FORMAT_ATTRIBUTE_NAME = "format";
        private const string GET_ELEMENT_NAME = "Get";
        #endregion
        #region fields
        private static readonly ILog _log = LogManager.GetLogger(typeof(ComponentImporter));
        /// <summary>
        /// uniqueKey lists element names separated by comma, semicolon or space; empty entries are
        /// dropped, so "No, Name" gives two keys.
        /// </summary>
        private static readonly char[] _keySeparators = new char[] { ',', ';', ' ' };
        #endregion
        #region properties
        /// <summary>
        /// Update is allowed only when ifExists names Update; the default Skip leaves existing
        /// records unchanged.
        /// </summary>
        public bool CanUpdate
        {
            get { return Action == Action.Update; }
        }
        /// <summary>
        /// Tells to ignore errors while importing
        /// </summary>
        public bool SkipError { get; private set; }
        /// <summary>
        /// Tells if it is allowed to create new records
        /// </summary>
        public bool CanCreate { get; private set; }
        /// <summary>
        /// Import context
        /// </summary>
        public ImportContext Context
        {
            get;
        }

        /// <summary>
        /// Component object
        /// </summary>
        public IComponentProvider Component { get; }
        /// <summary>
        /// Type of enumeration of fields for component
        /// </summary>
        public Type DefaultFieldEnum { get; private set; }
        /// <summary>
        /// Action to undertake if component with the key already exists
        /// </summary>
        public Action Action { get; private set; }
        /// <summary>
        /// Clean record data after loading if true;
        /// </summary>
        public bool Clean { get; set; }
        /// <summary>
        /// Component XML element
        /// </summary>
        protected XmlElement ComponentElement { get; private set; }

        #endregion
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentImporter"/> class.
        /// </summary>
        /// <param name="context">Import context.</param>
        /// <param name="componentElement">Component element of the import definition.</param>
        public ComponentImporter(ImportContext context, XmlElement componentElement)
        {
            //validates
            if (context == null) throw new ArgumentNullException("context");
            if (componentElement == null) throw new ArgumentNullException("componentElement");

            //sets properties
            Context = context;
            ComponentElement = componentElement;

            // The element name must be a component name known to the factory, e.g. <BC_Customer>.
            Component = Context.Factory.GetComponent(componentElement.Name);
            // Runs after the component is created, so an unknown component fails before any
            // attribute is read.
            ParseAttributes();
        }

        private void ParseAttributes()
        {
            // Defaults: clean and canCreate true, ifExists Skip, skipError false, no default enum.
            Clean = true;
            CanCreate = true;
            Action = Action.Skip;

            //checks "ifExists" attribute
            if (ComponentElement.HasAttribute(IF_EXISTS_ATTRIBUTE_NAME))
            {
                // ifExists is matched against Action names ignoring case; an unknown value throws
                // ApplicationException.
                Action = (Action)ComponentHelper.ParseFieldEnum(typeof(Action), ComponentElement.GetAttribute(IF_EXISTS_ATTRIBUTE_NAME));
            }
            //checks clean attribute
            if (ComponentElement.HasAttribute(CLEAN_ATTRIBUTE_NAME))
            {
                // bool.Parse accepts only "true" or "false" in any case; any other text throws
                // FormatException.
                Clean = bool.Parse(ComponentElement.GetAttribute(CLEAN_ATTRIBUTE_NAME));
            }

            //checks canCreate attribute
            if (ComponentElement.HasAttribute(CAN_CREATE_ATTRIBUTE_NAME))
            {
                CanCreate = bool.Parse(ComponentElement.GetAttribute(CAN_CREATE_ATTRIBUTE_NAME));
            }

            //checks skipError attribute
            if (ComponentElement.HasAttribute(SKIP_ERROR_ATTRIBUTE_NAME))
            {
                SkipError = bool.Parse(ComponentElement.GetAttribute(SKIP_ERROR_ATTRIBUTE_NAME));
            }

            //checks enum attribute
            if (ComponentElement.HasAttribute(ENUM_ATTRIBUTE_NAME))
            {
                // Without an enum attribute, each field element must carry its own enum attribute
                // or GetField throws.
                DefaultFieldEnum = ComponentHelper.GetEnumType(ComponentElement.GetAttribute(ENUM_ATTRIBUTE_NAME));
            }
        }
        #endregion
        #region method

        /// <summary>
        /// Finds the unique record if it exists
        /// </summary>
        /// <returns>true if found; false otherwise</returns>
        public virtual bool Find()
        {
            // Writing the key values into the component is a side effect and must happen before
            // bcFetchEqualEx reads them.
            var uniqueKeyFilter = SetFilterByUniqueKey();
            if (uniqueKeyFilter!=null)
            {
                _log.Debug("bcFetchEqualEx()");
                return Component.bcFetchEqualEx(uniqueKeyFilter, 0) == 0;
            }

            _log.Debug("bcFetchFirst()");
            // With no uniqueKey, the first record counts as the existing one.
            return Component.bcFetchFirst(0) == 0;
        }

        /// <summary>
        /// Adds a new record
        /// </summary>
        public virtual void AddNewRecord()
        {
            _log.Debug("bcNewRecord()");
            VerifyCode(Component.bcNewRecord());

            _log.Debug("bcSetInitialValues()");
            Component.bcSetInitialValues();
        }

        /// <summary>
        /// Edits the existing record
        /// </summary>
        public virtual void EditRecord()
        {
            _log.Debug("bcEdit()");
            VerifyCode(Component.bcEdit());
            // With clean="false" the record is edited without the bcSetInitialValues reset.
            if (Clean)
            {
                _log.Debug("bcSetInitialValues()");
                Component.bcSetInitialValues();
            }
        }

        /// <summary>
        /// Processes XML element.
        /// </summary>
        /// <param name="itemElement">Property element.</param>
        /// <param name="isUpdate">if set to <c>true</c> is update.</param>
        public virtual void ProcessItem(XmlElement itemElement, bool isUpdate)
        {
            //validates
            if (itemElement == null) throw new ArgumentNullException("itemElement");

            // ignore the get elements
            if (itemElement.Name == GET_ELEMENT_NAME) return;

            // Both flags are false when their attribute is absent; an invalid value throws
            // FormatException outside the try.
            var skipError = itemElement.HasAttribute(SKIP_ERROR_ATTRIBUTE_NAME) && bool.Parse(itemElement.GetAttribute(SKIP_ERROR_ATTRIBUTE_NAME));
            var skipUpdate = itemElement.HasAttribute(SKIP_UPDATE_ATTRIBUTE_NAME) && bool.Parse(itemElement.GetAttribute(SKIP_UPDATE_ATTRIBUTE_NAME));

            try
            {
                //gets the field to update
                var field = GetField(itemElement);

                //checks update skip flag
                if (isUpdate && skipUpdate)
                {
                    _log.Info(string.Format("Update skipped. [Field: \"{0}\"]", field));
                    return;
                }

                //parses the value
                var strValue = GetStrValue(itemElement);

                //updates field
                UpdateStr(field, strValue);

            }
            catch (VismaErrorException e)
            {
                if (!skipError) throw;
                _log.WarnFormat("Error on import field: {0}", e.Message);
            }
        }

        /// <summary>
        /// Retrieves custom fields and stores values within the import context (variables)
        /// </summary>
        public void RetrieveFields()
        {
            // Reads the current record's values, so it should run after a fetch or save has
            // positioned the component.
            var itemElementList = ComponentElement.SelectNodes("Get/*");
            //checks if fetch is required
            if (itemElementList == null || itemElementList.Count == 0)
            {
                return;
            }

            //processes fetch elements
            foreach (XmlElement itemElement in itemElementList)
            {
                var field = GetField(itemElement);
                var value = ComponentHelper.GetValue(Component, field);

                // Null values are not stored, so the variable keeps any earlier value.
                if (value != null)
                {
                    Context.StoreValue(itemElement.GetAttribute(VARIABLE_ATTRIBUTE_NAME), value);
                }
            }
        }

        /// <summary>
        /// Gets filter string in human readable form. For logging only
        /// </summary>
        /// <returns>filter string</returns>
        public string GetFilterString()
        {
            var filterString = ComponentElement.GetAttribute(UNIQUE_KEY_ATTRIBUTE_NAME);

            if (string.IsNullOrEmpty(filterString)) return null;
            var strBuilder = new StringBuilder();
            var filterElements = filterString.Split(_keySeparators, StringSplitOptions.RemoveEmptyEntries);

            foreach (var element in filterElements)
            {
                //gets the filter value
                var itemElement = (XmlElement)ComponentElement.SelectSingleNode(element);
                if (itemElement == null)
                    throw new ApplicationException(string.Format("Could not find key element '{0}' in '{1}'", element, ComponentElement.Name));
                var fieldValue = GetStrValue(itemElement);

                strBuilder.AppendFormat("{0}={1}; ", element, fieldValue);
            }
            return strBuilder.ToString();
        }

        private int[] SetFilterByUniqueKey()
        {
            var filterString = ComponentElement.GetAttribute(UNIQUE_KEY_ATTRIBUTE_NAME);

            if (string.IsNullOrEmpty(filterString)) return null;

            var filterElements = filterString.Split(_keySeparators, StringSplitOptions.RemoveEmptyEntries);
            var filterFields = new List<int>(filterElements.Length);


            foreach (var element in filterElements)
            {

                //gets the filter value
                var itemElement = ComponentElement[element];
                if (itemElement == null) throw new
                    ApplicationException(string.Format("Could not find key element '{0}' in '{1}'", element, ComponentElement.Name));

                var field = GetField(itemElement);
                var fieldValue = GetStrValue(itemElement);
                SetValueFromStr(field, fieldValue);

                // Ids are collected in uniqueKey order, in step with the values set above.
                filterFields.Add(Convert.ToInt32(field));
            }
            return filterFields.ToArray();
        }

        private string GetStrValue(XmlElement itemElement)
        {
            // Precedence: variable, then valueOfKey, then the element text. Only the valueOfKey
            // text is trimmed.
            if (itemElement.HasAttribute(VARIABLE_ATTRIBUTE_NAME))
            {
                return Context.GetValue(itemElement.GetAttribute(VARIABLE_ATTRIBUTE_NAME)).ToString();
            }
            if (itemElement.HasAttribute(VALUE_OF_KEY_ATTRIBUTE_NAME))
            {
                // For example valueOfKey="BC_Customer" with text " 42 " looks up "BC_Customer#42",
                // the key SaveVismaKey stores.
                var key = GetCompositeKey(itemElement.GetAttribute(VALUE_OF_KEY_ATTRIBUTE_NAME), itemElement.InnerText.Trim());
                var value = Context.GetValue(key);
                var formatAttr = itemElement.Attributes[FORMAT_ATTRIBUTE_NAME];
                if (formatAttr == null)
                {
                    return value.ToString();
                }

                // format is a composite format string applied to the stored value, e.g. "{0:D6}"
                // turns 42 into "000042".
                return string.Format(formatAttr.Value, value);
            }

            return itemElement.InnerText;
        }

        /// <summary>
        /// Shared by SaveVismaKey and valueOfKey lookups; both sides must build the key the same
        /// way.
        /// </summary>
        private static string GetCompositeKey(string component, string key)
        {
            return component + "#" + key;
        }

        /// <summary>
        /// Updates field with string value
        /// </summary>
        /// <param name="field">field enum</param>
        /// <param name="value">field value</param>
        protected virtual void UpdateStr(Enum field, string value)
        {
            _log.Debug(string.Format("UpdateStr( {0}, {1} );", field, value));
            VerifyCode(Component.bcUpdateStr(Convert.ToInt32(field), value));
        }

        private void SetValueFromStr(Enum field, string value)
        {
            _log.Debug(string.Format("bcSetValueFromStr( {0}, {1} );", field, value));
            Component.bcSetValueFromStr(Convert.ToInt32(field), value);
        }

        /// <summary>
        /// Saves the generated Visma ID in our internal store
        /// </summary>
        public virtual void SaveVismaKey()
        {
            //checks if VELROZA key is requested
            var keyAttr = ComponentElement.Attributes[VELROZA_KEY_ATTRIBUTE_NAME];
            // Without velrozaKey nothing is stored and the generated key is not reachable by later
            // valueOfKey lookups.
            if (keyAttr == null) return;

            _log.Debug("bcGetValue( _component.bcGetKeyField()");

            //gets updated key
            var keyField = Component.bcGetKeyField();
            // Reads the component's key field after saving, so a generated id can be captured.
            var key = Component.bcGetValue(keyField);

            Context.StoreValue(GetCompositeKey(ComponentElement.Name, keyAttr.Value), key);
        }

        /// <summary>
        /// Saves import to visma
        /// </summary>
        public virtual void Commit()
        {
            _log.Debug("bcSaveRecord()");
            VerifyCode(Component.bcSaveRecord());
        }

        /// <summary>
        /// Cancels import of the component
        /// </summary>
        public virtual void Rollback()
        {
            _log.Debug("bcCancelRecord()");
            // The return code is not verified, so a rollback never throws on a non-zero result.
            Component.bcCancelRecord();
        }

        /// <summary>
        /// Gets the field of the element
        /// </summary>
        /// <param name="itemElement">XML element of required field</param>
        /// <returns>field of element</returns>
        protected Enum GetField(XmlElement itemElement)
        {
            return GetField(itemElement.Name, itemElement);
        }

        /// <summary>
        /// Gets the field from the item element.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="itemElement">Item element.</param>
        /// <returns></returns>
        protected Enum GetField(string fieldName, XmlElement itemElement)
        {
            //processes the field attribute (enum)
            var fieldEnum = itemElement.HasAttribute(ENUM_ATTRIBUTE_NAME) ? ComponentHelper.GetEnumType(itemElement.GetAttribute(ENUM_ATTRIBUTE_NAME)) : DefaultFieldEnum;

            if (fieldEnum == null)
                throw new ApplicationException(string.Format("Field enum for '{0}' is undefined", itemElement.Name));

            //parse from custom id
            if (itemElement.HasAttribute("customID"))
            {
                // customID takes precedence over the element name; a non-numeric value throws
                // FormatException, and Enum.ToObject accepts ids outside the enum's names.
                return (Enum) Enum.ToObject(fieldEnum,Convert.ToInt32(itemElement.GetAttribute("customID")));
            }

            //gets the field
            return ComponentHelper.ParseFieldEnum(fieldEnum, fieldName);
        }

        /// <summary>
        /// Verifies the error code. Throws exception if error.
        /// </summary>
        /// <param name="resultCode">The error code.</param>
        protected virtual void VerifyCode(int resultCode)
        {
            if (resultCode == 0) return;

            // Any non-zero code is treated as an error, with text from the component's message
            // table.
            throw VismaErrorException.CreateWithResource(resultCode, Component.bcGetMessageText(resultCode));
        }

        #endregion
    }
}
