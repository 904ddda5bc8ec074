/*
 * Imports customer records, creating them either with the number given in the XML or with a number
 * the component assigns. AddNewRecord initializes the component, sets the key when the XML
 * supplies one, adds the record and then fetches it again in edit mode. Commit records the link
 * between a billing contact and the resulting customer number before running the base commit.
 */
using System;
using System.Linq;
using System.Xml;
using log4net;

namespace Selletec.ErpLink.VismaGlobal
{
	public class CustomerComponentImporter : ComponentImporter
   {
      private const string BILLING_CONTACT_ATTRIBUTE = "billingContact";

      private static readonly ILog _log = LogManager.GetLogger( typeof( CustomerComponentImporter ) );
		
		private readonly XmlElement _componentElement;

      public CustomerComponentImporter( ImportContext context, XmlElement componentElement )
         : base( context, componentElement )
      {
         if ( componentElement == null )
            throw new ArgumentNullException( "componentElement" );

         _componentElement = componentElement;
      }

      public override void AddNewRecord()
      {
         _log.Debug( "bcInitData()" );
         Component.bcInitData();

         _log.Debug( "bcSetInitialValues()" );
         VerifyCode( Component.bcSetInitialValues() );

         // The component reports which field is its key. That integer is mapped onto
         // Customer_Properties so its name can be matched against the XML child elements.
         int keyFieldInt = Component.bcGetKeyField();
         var keyField = (Enum)Enum.ToObject( ComponentHelper.GetEnumType( "Customer_Properties" ), keyFieldInt );

         // A child element whose name equals the key field's enum name, compared ignoring case,
         // supplies the number; null when there is none.
         var customerNo = GetFieldValue( ComponentElement, keyField );

         if ( !string.IsNullOrEmpty( customerNo ) )
         {
            _log.Debug( string.Format( "bcSetInt( {0}, {1})", keyField, customerNo ) );
            // int.Parse throws when the XML value is not an integer.
            Component.bcSetInt( keyFieldInt, int.Parse( customerNo ) );

            _log.Debug( "bcAddNew()" );
            VerifyCode( Component.bcAddNew() );
         }
         else
         {
            // Without a number in the XML, bcNewRecord is used instead of bcAddNew.
            _log.Debug( "bcNewRecord()" );
            VerifyCode( Component.bcNewRecord() );
         }
         
         _log.Debug( "bcFetchEqual()" );
         // The record is fetched by the key now set, and then its first match is fetched with edit
         // flag 1; each result passes through VerifyCode.
         VerifyCode( Component.bcFetchEqual() );

         _log.Debug( "bcFetchFirst(1)" );
         VerifyCode( Component.bcFetchFirst( 1 ) );

			_log.Debug( "CustomerNo: " + ComponentHelper.GetValue( Component, keyField ) );
      }

      private static string GetFieldValue( XmlNode element, Enum field )
      {
	      return element.ChildNodes
		      .OfType<XmlElement>()
		      .Where( e => e.Name.Equals( field.ToString(), StringComparison.OrdinalIgnoreCase ) )
		      .Select( e => e.InnerText )
		      .FirstOrDefault();
      }

		public override void Commit()
		{
			// The mapping is saved before base.Commit runs.
			SaveCustomerNumber();
			base.Commit();
		}

		private void SaveCustomerNumber()
		{
			// A missing or blank billingContact attribute means no mapping is saved.
			var billingContactAttribute = _componentElement.Attributes[ BILLING_CONTACT_ATTRIBUTE ];
			if ( billingContactAttribute == null ) return;

			var billingContactNumber = billingContactAttribute.Value;
			if ( billingContactNumber == null || billingContactNumber.Trim().Length == 0 ) return;

			// The number is read as a string from CUS_CustomerNo on the record the component
			// currently holds.
			var customerNumber = Component.bcGetStr( Convert.ToInt32( ComponentHelper.ParseFieldEnum( "Customer_Properties", "CUS_CustomerNo" ) ) );
			ServiceAgent.Current.SaveCustomerNumber( billingContactNumber, customerNumber );
		}
	}
}
