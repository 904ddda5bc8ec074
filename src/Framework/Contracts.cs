using System.Collections.Generic;
using System.Xml.Serialization;
using Selletec.ErpLink.VismaGlobal;

namespace Selletec.ErpLink.Contracts
{
	public enum ImportProgram
	{
		VismaGlobal,
	}

	public class Arguments
	{
		public bool EnablePurchaseProcessing { get; set; }
	}

	public class ExportSettings
	{
		/// <summary>
		/// Back-end handler that takes the exported files
		/// </summary>
		[XmlAttribute]
		public string UploadHandlerName { get; set; }

		[XmlArrayItem( typeof( VismaGlobalApiQuery ) ), XmlArrayItem( typeof( VismaGlobalSqlQuery ) )]
		public List<ExportQuery> Queries { get; set; } = new List<ExportQuery>();
	}

	public abstract class ExportQuery
	{
		[XmlAttribute]
		public string Name { get; set; }

		/// <summary>
		/// Hands an exported file to the back end
		/// </summary>
		public void SaveFile( string content, string fileName, string uploadHandlerName )
		{
			ServiceAgent.Current.Upload( uploadHandlerName, fileName, content );
		}
	}
}
