/*
 * Imports articles: a new record is created with bcAddNew followed by bcSetInitialValues, and
 * Commit writes it with bcUpdate, each result passing through VerifyCode.
 */
using System.Xml;
using log4net;

namespace Selletec.ErpLink.VismaGlobal
{
   public class ProductComponentImporter : ComponentImporter
   {
      private static readonly ILog _log = LogManager.GetLogger( typeof( ProductComponentImporter ) );

      public ProductComponentImporter( ImportContext context, XmlElement componentElement ) 
         : base( context, componentElement )
      {
      }

      public override void AddNewRecord()
      {
         _log.Debug( "bcAddNew()" );
         VerifyCode( Component.bcAddNew() );

         _log.Debug( "bcSetInitialValues()" );
         VerifyCode( Component.bcSetInitialValues() );
      }

      public override void Commit()
      {
         _log.Debug( "bcUpdate()" );
         VerifyCode( Component.bcUpdate() );
      }
   }
}
