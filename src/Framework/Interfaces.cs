/*
 * Contracts the run drives: an importer turns XML documents into result strings, an exporter runs
 * queries, and either may also open a session or add XSLT extensions.
 */
using System.Xml;
using System.Xml.Xsl;
using Selletec.ErpLink.Contracts;

namespace Selletec.ErpLink
{
	public interface ISession
	{
		void Open();

		void Close();
	}
}

namespace Selletec.ErpLink.Xml
{
	public interface IImporter
	{
		string Import( XmlDocument document );
	}

	public interface IExtensionProvider
	{
		void AddXsltExtensions( XsltArgumentList argumentList );
	}
}

namespace Selletec.ErpLink.Contracts
{
	public interface IExporter
	{
		void Export( ExportQuery query );
	}
}
