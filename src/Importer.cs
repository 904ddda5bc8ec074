/*
 * Imports an XML document of components into Visma Global and supplies an XSLT extension object.
 * Import walks the children of the root "components" element in document order, picks an importer
 * by element name, and looks for an existing record. A found record is edited only if the importer
 * allows updates, and a missing one is created only if it allows creation. Afterwards each
 * importer saves its key and reads back fields, and a found record that was not updated is
 * released through Rollback. One ImportContext is shared by all components, and it carries the
 * sales order number that Import returns.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Xsl;
using log4net;
using Selletec.ErpLink.Xml;

namespace Selletec.ErpLink.VismaGlobal
{
   public class Importer : IImporter, IExtensionProvider, ISession
   {
      private const string PRODUCT_COMPONENT_NAME = "bc_article";
      private const string SALES_ORDER_COMPONENT_NAME = "bc_salesorder";
      private const string PURCHASE_ORDER_COMPONENT_NAME = "bc_purchaseorder";
      private const string CUSTOMER_COMPONENT_NAME = "bc_customer";
		private const string ROOT_TAG_NAME = "components";

		private static readonly ILog _log = LogManager.GetLogger( typeof( Importer ) );
		
		private readonly ComponentFactory _factory;
		private readonly bool _enablePurchaseProcessing;

		public Importer( VismaConnectionSettings settings, bool enablePurchaseProcessing )
      {
	      _enablePurchaseProcessing = enablePurchaseProcessing;
	      // The factory is only constructed here; Open is what calls its Open.
	      _factory = new ComponentFactory( settings );
      }

      public void Open()
      {
	      _factory.Open();
      }

      public void AddXsltExtensions( XsltArgumentList argumentList )
      {
	      if ( argumentList == null )
		      throw new ArgumentNullException( "argumentList" );

	      // Registered under the namespace "urn:visma", which is the URI stylesheets must bind to
	      // call it.
	      argumentList.AddExtensionObject( "urn:visma", new VismaTransformationExtension( _factory, _enablePurchaseProcessing ) );
      }

      public string Import( XmlDocument orderXml )
      {
	      var importContext = new ImportContext( _factory );
	      Import( orderXml, importContext );

	      // Null when no sales order was imported, because the context reads that value with
	      // required: false.
	      return importContext.SalesOrderNumber;
      }

	   public void Import( XmlDocument orderXml, ImportContext importContext )
	   {
		   if ( orderXml == null )
			   throw new ArgumentNullException( "orderXml" );

		   if ( importContext == null )
			   throw new ArgumentNullException( "importContext" );

				// The path is relative to the document node, so this finds the root only when the
				// root element itself is named "components".
				var componentsElement  = (XmlElement)orderXml.SelectSingleNode( ROOT_TAG_NAME );
			if ( componentsElement == null )
				throw new ApplicationException( string.Format( "Could not find root '{0}'", ROOT_TAG_NAME ) );
			
			foreach ( XmlElement componentElement in componentsElement.ChildNodes )
			{
                _log.InfoFormat( "Import {0}", componentElement.Name );

				var componentImporter = CreateComponentImporter( importContext, componentElement );

				// Find runs outside the try block, so an exception thrown by it triggers no
				// Rollback.
				bool componentFounded = componentImporter.Find();
				try
				{
					if ( componentFounded )
					{
						// When a record is found but updates are not allowed, no field is written,
						// yet saving the key and reading fields still run.
						if ( componentImporter.CanUpdate )
						{
							componentImporter.EditRecord();
							ImportFields( componentElement, componentImporter, isUpdate: true );
						}
					}
					else
					{
						// When creation is not allowed, a missing record becomes an error that
						// shows the filter used.
						if ( !componentImporter.CanCreate )
							throw new ApplicationException( string.Format( "Component '{0}: {1}' not found", componentElement.Name, componentImporter.GetFilterString() ) );

						componentImporter.AddNewRecord();
						ImportFields( componentElement, componentImporter, isUpdate: false );
					}

					componentImporter.SaveVismaKey();

					componentImporter.RetrieveFields();

					if ( componentFounded && !componentImporter.CanUpdate )
					{
						componentImporter.Rollback();
						_log.Info( "Founded component is released" );
					}
				}
				catch
				{
					// Only found records are rolled back here; a failure inside ImportFields has
					// already rolled back there.
					if ( componentFounded )
						componentImporter.Rollback();

					throw;
				}
			}
      }

	   /// <summary>
	   /// Commits only after every child element has been processed. Any exception rolls back, then
	   /// is rethrown unless the importer's SkipError is set, in which case it is logged and the
	   /// import continues with the next component.
	   /// </summary>
	   private static void ImportFields( XmlElement componentElement, ComponentImporter componentImporter, bool isUpdate )
		{
			try
			{
				componentElement.ChildNodes
					.OfType<XmlElement>()
               .ToList()
					.ForEach( x => componentImporter.ProcessItem( x, isUpdate ) );

				componentImporter.Commit();
			}
			catch( Exception ex )
			{
				componentImporter.Rollback();

				if( !componentImporter.SkipError )
					throw;

				_log.Warn( "Field import error.", ex );
			}
		}

      public void Close()
      {
      }

      private static ComponentImporter CreateComponentImporter( ImportContext context, XmlElement element )
		{
			// The element name is lower-cased before matching. Sales and purchase orders share one
			// importer, and any other name falls back to the base ComponentImporter.
			switch ( element.Name.ToLower() )
			{
            case PRODUCT_COMPONENT_NAME:
					return new ProductComponentImporter( context, element );

				case SALES_ORDER_COMPONENT_NAME:
				case PURCHASE_ORDER_COMPONENT_NAME:
					return new OrderComponentImporter( context, element );

            case CUSTOMER_COMPONENT_NAME:
               return new CustomerComponentImporter( context, element );

				default:
					return new ComponentImporter( context, element );
			}
		}
	}
}
