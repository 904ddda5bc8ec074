/*
 * Imports sales and purchase orders together with their lines. The order number comes from the
 * orderNumber attribute, then from the primaryKey field of a found record, or from the component
 * after bcInitNewOrder. AddLine elements move to the next order line and UpdateSums elements
 * adjust sums, while other elements go to the base handler. When an article number is written on a
 * line, the count of extra lines the component inserted is kept so that the next AddLine skips
 * past them. Commit and Rollback end the order with bcSaveAndFinish or bcCancelAndFinish.
 */
using System;
using System.Xml;
using log4net;

namespace Selletec.ErpLink.VismaGlobal
{
   public class OrderComponentImporter : ComponentImporter
   {
	   private const string ORDER_NUMBER_ATTRIBUTE_NAME = "orderNumber";
		private const string ADD_LINE_TAG = "AddLine";
		private const string UPDATE_SUMS_TAG = "UpdateSums";
		private const string PRIMARY_KEY_ATTRIBUTE_NAME = "primaryKey";
		private const string ADD_ATTRIBUTE = "add";
		private const string FIELD_ATTRIBUTE = "field";
      private const string ATTRIBUTE_NOT_FOUND_MESSAGE_FORMAT = "Expected '{0}' attribute in {1} tag";

		/// <summary>
		/// These result codes come back when one article expands into several lines; VerifyCode
		/// treats them as non-errors.
		/// </summary>
		private const int MULTIPLE_LINES_CREATED_CODE = 258;
		private const int MULTIPLE_LINES_UPDATED_CODE = 11944;
		
		private static readonly ILog _log = LogManager.GetLogger( typeof( OrderComponentImporter ) );

		private readonly Enum _primaryKeyField;

		private int _lineNumber;
		private string _orderNumber;

		private int _extraInsertedLinesCount;
	   private bool _isSalesOrder;

	   public string OrderNumber { get { return _orderNumber; } }

		private int PrimaryKeyId
		{
			get { return Convert.ToInt32( _primaryKeyField ); }
		}

		public OrderComponentImporter( ImportContext context, XmlElement componentElement )
			: base( context, componentElement )
      {
	      var orderNumberAttribute = componentElement.Attributes[ ORDER_NUMBER_ATTRIBUTE_NAME ];
	      if ( orderNumberAttribute != null )
	      {
				_orderNumber = orderNumberAttribute.Value;
	      }

			// Check "primaryKey" attribute
			string primaryKey = componentElement.GetAttribute( PRIMARY_KEY_ATTRIBUTE_NAME );
			if ( string.IsNullOrEmpty( primaryKey ) )
				throw new ApplicationException( "Could not find primaryKey attribute" );

			// The primaryKey attribute names a member of the default field enum; PrimaryKeyId is
			// that member's integer id.
			_primaryKeyField = ComponentHelper.ParseFieldEnum( DefaultFieldEnum, primaryKey );

	      // Only sales orders publish their number to the context in SaveVismaKey.
	      _isSalesOrder = componentElement.Name.Equals( "bc_salesorder", StringComparison.OrdinalIgnoreCase );
      }

	   public override bool Find()
	   {
			bool result = base.Find();

			// The number read from a found record replaces the one from the attribute.
			if ( result )
				_orderNumber = Component.bcGetStr( PrimaryKeyId );

			// For updates the whole order is loaded by its number, and a nonzero result stops the
			// import.
			if ( result && Action == Action.Update )
		   {
			   _log.Debug( string.Format( "bcFetchExistingOrder( {0} )", _orderNumber ) );
			   if ( Component.bcFetchExistingOrder( _orderNumber ) != 0 )
				   throw new ApplicationException( string.Format( "Could not fetch order #{0}", _orderNumber ) );
		   }

			return result;
	   }

      public override void EditRecord()
		{
			base.EditRecord();

			// Existing lines are deleted only when the XML holds at least one AddLine element, so
			// that the given lines replace them; otherwise they are kept.
			if ( ComponentElement[ ADD_LINE_TAG ] != null )
			{
				// Rewrite order item(s)
				DeleteOrderItems();
			}
		}

		private void DeleteOrderItems()
		{
			int noOfLines = Component.bcGetNoOfLines();
            _log.Debug( "bcGetNoOfLines()" );

         for ( int lineIndex = 0; lineIndex < noOfLines; lineIndex++ ) 
			{
				_log.Debug( string.Format( "bcDeleteLine( {0} )", lineIndex ) );
				// Each deletion result passes through VerifyCode.
				VerifyCode( Component.bcDeleteLine( lineIndex ) );
			}
		}

		public override void AddNewRecord()
		{
			_log.Debug( string.Format( "bcInitNewOrder( {0} )", _orderNumber ) );
			// With no orderNumber attribute, _orderNumber is null here; the number actually used
			// is read back from the primary key field.
			VerifyCode( Component.bcInitNewOrder( _orderNumber ) );

            _log.Debug( string.Format( "bcGetStr( {0} )", _primaryKeyField ) );
			_orderNumber = Component.bcGetStr( PrimaryKeyId );

			_log.Debug( string.Format( "result: '{0}'", _orderNumber ) );
		}

		public override void ProcessItem( XmlElement itemElement, bool isUpdate )
      {
			// Tag names are compared ignoring case.
			if ( itemElement.Name.Equals( ADD_LINE_TAG, StringComparison.InvariantCultureIgnoreCase ) )
			{
				ChangeCurrentOrderLine();
				return;
			}

			if ( itemElement.Name.Equals( UPDATE_SUMS_TAG, StringComparison.InvariantCultureIgnoreCase ) )
			{
				UpdateSums( itemElement );
				return;
			}

			base.ProcessItem( itemElement, isUpdate );
      }

      protected override void UpdateStr( Enum field, string value )
      {
	      base.UpdateStr( field, value );
			
			// Writing an article number on an order line can make the component insert more lines;
			// their count is kept for the next AddLine.
			if ( IsOrderLineArticleField( field ) )
				_extraInsertedLinesCount = GetExtraInsertedOrderLinesCount();
      }

      protected override void VerifyCode( int resultCode )
      {
	      if ( resultCode == MULTIPLE_LINES_CREATED_CODE ||
	      	  resultCode == MULTIPLE_LINES_UPDATED_CODE )
		      _log.Debug( string.Format( @"Structure article processing: resultCode #{0} received.", resultCode ) );
	      else
					base.VerifyCode( resultCode );
      }

	   public override void SaveVismaKey()
	   {
		   base.SaveVismaKey();

		   if ( _isSalesOrder )
			   Context.SalesOrderNumber = _orderNumber;
	   }

	   public override void Commit()
		{
			_log.Debug( "bcSaveAndFinish()" );
			// Replaces the base commit entirely; the order is saved and closed in one call.
			VerifyCode( Component.bcSaveAndFinish() );
		}

		public override void Rollback()
		{
			_log.Debug( "bcCancelAndFinish()" );
			Component.bcCancelAndFinish();
		}

		private void ChangeCurrentOrderLine()
		{
			_lineNumber += _extraInsertedLinesCount;
			_extraInsertedLinesCount = 0;

			_log.Debug( string.Format( "bcChangeLine( {0} )", _lineNumber ) );
			VerifyCode( Component.bcChangeLine( _lineNumber ) );

			_lineNumber++;
		}

      private static bool IsOrderLineArticleField( Enum field )
      {
	      // Only members of CustomerOrderLine_Properties qualify, and among them only
	      // COL_ArticleNo.
	      if ( field.GetType().Name != "CustomerOrderLine_Properties" )
		      return false;

			return field.Equals( ComponentHelper.ParseFieldEnum( "CustomerOrderLine_Properties", "COL_ArticleNo" ) );
      }

		private int GetExtraInsertedOrderLinesCount()
		{
			_log.Debug( "bcGetNoOfInsertedLines()" );

			int count = Component.bcGetNoOfInsertedLines();

			_log.Debug( "Result: " + count );
			return count;
		}

		private void UpdateSums( XmlElement itemElement )
      {
	      string fieldAttribute = itemElement.GetAttribute( FIELD_ATTRIBUTE );
	      string addAttribute = itemElement.GetAttribute( ADD_ATTRIBUTE );

	      if ( string.IsNullOrEmpty( fieldAttribute ) )
		      throw new ApplicationException( string.Format( ATTRIBUTE_NOT_FOUND_MESSAGE_FORMAT, FIELD_ATTRIBUTE, UPDATE_SUMS_TAG ) );

	      if ( string.IsNullOrEmpty( addAttribute ) )
		      throw new ApplicationException( string.Format( ATTRIBUTE_NOT_FOUND_MESSAGE_FORMAT, ADD_ATTRIBUTE, UPDATE_SUMS_TAG ) );

	      Enum field = GetField( fieldAttribute, itemElement );
			// bool.Parse accepts "true" or "false" in any case and throws on anything else.
			var add = bool.Parse( addAttribute );

			UpdateSums( field, add );
      }

		private void UpdateSums( Enum field, bool add )
		{
			_log.Debug( string.Format( "bcUpdateSums( {0}, {1} )", add ? ADD_ATTRIBUTE : "substract", field ) );

			// A false result becomes a VismaErrorException with no error code.
			if ( !Component.bcUpdateSums( add, Convert.ToInt32( field ) ) )
				throw new VismaErrorException( "Unknown error on update sums" );
		}
	}
}
