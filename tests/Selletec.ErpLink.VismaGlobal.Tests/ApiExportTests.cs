using Selletec.ErpLink.Contracts;
using Xunit;

namespace Selletec.ErpLink.VismaGlobal.Tests;

public sealed class ApiExportTests : IDisposable
{
	private readonly TestFolder _folder = new();

	public ApiExportTests()
	{
		_folder.CopyExample( "components.xml" );
		_folder.Import( File.ReadAllText( _folder.File( "components.xml" ) ) );
	}

	[Fact]
	public void Export_ExampleHandsTheStoredComponentsToTheBackEnd()
	{
		_folder.CopyExample( "VismaGlobal.xml" );
		// The example settings are rewritten so that "FROM prices" reads from an inline VALUES
		// table. The SQL query then runs without a prices table and gives exactly one row, with
		// article_no EKSTRA.
		_folder.Write( "VismaGlobal.xml", File.ReadAllText( _folder.File( "VismaGlobal.xml" ) ).Replace( "FROM prices", "FROM (VALUES ('EKSTRA', 149.5)) AS prices (article_no, price)" ) );

		var run = _folder.Run( "export" );

		Assert.Equal( 0, run.ExitCode );
		// Carriage returns are stripped before comparing, so the expected text holds only \n
		// whatever line endings the export writes. Lots 1 and 2 of EKSTRA, with 3 and 5 in stock,
		// come from the example data.
		Assert.Equal( "Lot\tArticle\tArticleName\tInStock\n1\tEKSTRA\tEkstra winter tyre\t3\n2\tEKSTRA\tEkstra winter tyre\t5\n",
			File.ReadAllText( _folder.File( "backend/VismaExport/Fifo.csv" ) ).Replace( "\r", "" ) );
		Assert.Equal( "<Root><Customer><Number>1</Number><Name>Anna Berg</Name></Customer></Root>",
			File.ReadAllText( _folder.File( "backend/VismaExport/Customer.xml" ) ) );
		Assert.Contains( "<article_no>EKSTRA</article_no>", File.ReadAllText( _folder.File( "backend/VismaExport/Prices.xml" ) ) );
	}

	/// <summary>
	/// The query has one plain field whose SkipRowValue "^2$" matches only lot 2. It also has a
	/// lookup on BC_Article that searches ART_ArticleNo = "NONE", so no article is found. Label
	/// "Name" takes the place of ART_Name as the column or element name.
	/// </summary>
	private string Export( bool csv )
	{
		var query = new VismaGlobalApiQuery
		{
			Name = "Fifo",
			ExportCsv = csv,
			Fields =
			{
				new VismaGlobalExportField { Name = "FIF_LotEntryNo", SkipRowValue = "^2$" },
				new VismaGlobalLookupField
				{
					Name = "ART_Name", Label = "Name", Component = "BC_Article",
					SearchFields = { new VismaGlobalSearchField { Name = "ART_ArticleNo", Value = "NONE" } },
				},
			},
		};
		// The settings name the upload handler "Out", so the file is read back from backend/Out
		// and is named after the query, Fifo.
		var exporter = new Exporter( new ExportSettings { UploadHandlerName = "Out", Queries = { query } }, _folder.Connection );
		exporter.Open();
		exporter.Export( query );
		return File.ReadAllText( _folder.File( csv ? "backend/Out/Fifo.csv" : "backend/Out/Fifo.xml" ) ).Replace( "\r", "" );
	}

	[Fact]
	public void Export_SkipsRowsAndLeavesALookupThatFindsNothingEmpty_AsCsvOrXml()
	{
		// Traced: lots 1 and 2 exist and "^2$" drops lot 2. The empty lookup leaves an empty CSV
		// cell and an empty Name element. The unlabelled field keeps its Name as the header.
		Assert.Equal( "FIF_LotEntryNo\tName\n1\t\n", Export( csv: true ) );
		Assert.Equal( "<Root><Fifo><FIF_LotEntryNo>1</FIF_LotEntryNo><Name /></Fifo></Root>", Export( csv: false ) );
	}

	public void Dispose() => _folder.Dispose();
}
