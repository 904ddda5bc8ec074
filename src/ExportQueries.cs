using System.Collections.Generic;
using System.Xml.Serialization;
using Selletec.ErpLink.Contracts;

namespace Selletec.ErpLink.VismaGlobal
{
	/// <summary>
	/// Export of a Visma Global component, read through the API
	/// </summary>
	public class VismaGlobalApiQuery : ExportQuery
	{
		[XmlAttribute]
		public bool DetailedLog { get; set; }

		[XmlAttribute]
		public bool ExportCsv { get; set; }

		/// <summary>
		/// Two item mappings let one list hold both &lt;Field&gt; and &lt;Lookup&gt; elements;
		/// Lookup items deserialize as VismaGlobalLookupField.
		/// </summary>
		[XmlArrayItem( "Field", typeof( VismaGlobalExportField ) ), XmlArrayItem( "Lookup", typeof( VismaGlobalLookupField ) )]
		public List<VismaGlobalExportField> Fields { get; set; } = new List<VismaGlobalExportField>();
	}

	/// <summary>
	/// Export of an SQL query's rows
	/// </summary>
	public class VismaGlobalSqlQuery : ExportQuery
	{
		public string ConnectionString { get; set; }

		public string Query { get; set; }
	}

	public class VismaGlobalExportField
	{
		[XmlAttribute]
		public string Name { get; set; }

		[XmlAttribute]
		public string Enum { get; set; }

		[XmlAttribute]
		public string Label { get; set; }

		/// <summary>
		/// Pattern of the values that drop the row
		/// </summary>
		[XmlAttribute]
		public string SkipRowValue { get; set; }
	}

	/// <summary>
	/// Export field whose value is found in another component
	/// </summary>
	public class VismaGlobalLookupField : VismaGlobalExportField
	{
		[XmlAttribute]
		public string Component { get; set; }

		/// <summary>
		/// Each search field narrows the lookup in the named component.
		/// </summary>
		[XmlArrayItem( "SearchField" )]
		public List<VismaGlobalSearchField> SearchFields { get; set; } = new List<VismaGlobalSearchField>();
	}

	public class VismaGlobalSearchField
	{
		[XmlAttribute]
		public string Name { get; set; }

		[XmlAttribute]
		public string Enum { get; set; }

		/// <summary>
		/// Fixed value, or else the value of ValueField in the exported row
		/// </summary>
		[XmlAttribute]
		public string Value { get; set; }

		/// <summary>
		/// Used when Value is not given; names the field of the exported row that supplies the
		/// search value.
		/// </summary>
		[XmlAttribute]
		public string ValueField { get; set; }

		/// <summary>
		/// Enum of ValueField, separate from Enum, which applies to Name in the looked-up
		/// component.
		/// </summary>
		[XmlAttribute]
		public string ValueEnum { get; set; }
	}
}
