/*
 * Components documents are imported into a fresh data file, either through TestFolder.Import or by
 * running the program, and the results are read back. Reading back goes through
 * VismaTransformationExtension or through the field values of an order's lines. Article builds one
 * bc_article keyed on ART_ArticleNo A1 with extra attributes and fields. Order builds a sales
 * order found by COR_YourReference, with ifExists="Update" and one line per article.
 */
using Xunit;

namespace Selletec.ErpLink.VismaGlobal.Tests;

public sealed class ImportTests : IDisposable
{
	private readonly TestFolder _folder = new();

	/// <summary>
	/// Reads ART_Name of the first article whose ART_ArticleNo matches; when none matches, the
	/// tests expect an empty string.
	/// </summary>
	private string ArticleName( string articleNo ) =>
		(string)new VismaTransformationExtension( _folder.OpenFactory(), false )
			.GetValue( "BC_Article", "Article_Properties.ART_Name", "Article_Properties.ART_ArticleNo=" + articleNo, "FetchFirst" );

	/// <summary>
	/// The attributes go into the bc_article tag, and the fields follow the A1 key element.
	/// </summary>
	private static string Article( string attributes, string fields ) =>
		$"""<components><bc_article enum="Article_Properties" uniqueKey="ART_ArticleNo" {attributes}><ART_ArticleNo>A1</ART_ArticleNo>{fields}</bc_article></components>""";

	/// <summary>
	/// Each article gives an empty AddLine element followed by its COL_ArticleNo, which names the
	/// line enum explicitly.
	/// </summary>
	private static string Order( string reference, params string[] articles ) =>
		$"""
		<components><bc_salesorder enum="CustomerOrder_Properties" primaryKey="COR_OrderNo" uniqueKey="COR_YourReference" ifExists="Update">
		  <COR_YourReference>{reference}</COR_YourReference>
		  {string.Concat( articles.Select( a => $"""<AddLine /><COL_ArticleNo enum="CustomerOrderLine_Properties">{a}</COL_ArticleNo>""" ) )}
		</bc_salesorder></components>
		""";

	[Fact]
	public void Import_ExampleImportsAndASecondRunUpdatesIt()
	{
		_folder.CopyExample( "VismaGlobal.xml" );
		_folder.CopyExample( "components.xml" );

		// Both runs import the same document, and the second must update instead of adding. Both
		// therefore print order number 1, and the order still holds exactly the two lines EKSTRA
		// and FITTING.
		var first = _folder.Run( "import", "components.xml" );
		var second = _folder.Run( "import", "components.xml" );

		Assert.Equal( (0, "1"), (first.ExitCode, first.Output) );
		Assert.Equal( (0, "1"), (second.ExitCode, second.Output) );
		Assert.Equal( new[] { "EKSTRA", "FITTING" }, _folder.OrderLines( "BC_SalesOrder", "1", "CustomerOrderLine_Properties.COL_ArticleNo" ) );
		Assert.Equal( "1", File.ReadAllText( _folder.File( "backend/CustomerNumbers/C-501" ) ) );
		Assert.Equal( "Ekstra winter tyre", ArticleName( "EKSTRA" ) );
	}

	[Fact]
	public void Import_UpdatesOnlyWhenAskedSkipsFieldsMarkedSkipUpdateAndTakesCustomIds()
	{
		_folder.Import( Article( "", "<ART_Name>One</ART_Name>" ) );

		// Without ifExists="Update" a second import of A1 leaves the stored name "One" unchanged.
		_folder.Import( Article( "", "<ART_Name>Two</ART_Name>" ) );
		Assert.Equal( "One", ArticleName( "A1" ) );

		// The update is allowed, but ART_Name is marked skipUpdate, so the name stays "One".
		_folder.Import( Article( """ifExists="Update" clean="false" """, """<ART_Name skipUpdate="true">Three</ART_Name><ART_Price>5</ART_Price>""" ) );
		Assert.Equal( "One", ArticleName( "A1" ) );

		// A field named by customID 1002, the value of ART_Name in Article_Properties, sets the
		// name to "Four" whatever the element is called.
		_folder.Import( Article( """ifExists="Update" """, """<Name customID="1002">Four</Name>""" ) );
		Assert.Equal( "Four", ArticleName( "A1" ) );
	}

	[Fact]
	public void Import_WithCanCreateFalseFailsOnAMissingComponent()
	{
		// With canCreate="false" and no A1 stored, the import throws with "not found" and creates
		// nothing.
		var error = Assert.Throws<ApplicationException>( () => _folder.Import( Article( """canCreate="false" """, "" ) ) );

		Assert.Contains( "not found", error.Message );
		Assert.Equal( "", ArticleName( "A1" ) );
	}

	[Fact]
	public void Import_CarriesValuesFromOneComponentToTheNext()
	{
		// The Get block stores the customer's CUS_CustomerNo, 500, in the variable Customer, which
		// the order reads back. valueOfKey="bc_article" turns the velrozaKey shop-7 into the
		// article number A7 stored for that bc_article.
		_folder.Import( """
			<components>
			  <bc_customer enum="Customer_Properties" uniqueKey="CUS_CustomerNo">
			    <CUS_CustomerNo>500</CUS_CustomerNo><Get><CUS_CustomerNo variable="Customer" /></Get>
			  </bc_customer>
			  <bc_article enum="Article_Properties" uniqueKey="ART_ArticleNo" velrozaKey="shop-7"><ART_ArticleNo>A7</ART_ArticleNo></bc_article>
			  <bc_salesorder enum="CustomerOrder_Properties" primaryKey="COR_OrderNo">
			    <COR_CustomerNo variable="Customer" />
			    <AddLine /><COL_ArticleNo enum="CustomerOrderLine_Properties" valueOfKey="bc_article">shop-7</COL_ArticleNo>
			  </bc_salesorder>
			</components>
			""" );

		Assert.Equal( "500", new VismaTransformationExtension( _folder.OpenFactory(), false ).GetLastValue( "BC_SalesOrder", "CustomerOrder_Properties.COR_CustomerNo" ).ToString() );
		Assert.Equal( new[] { "A7" }, _folder.OrderLines( "BC_SalesOrder", "1", "CustomerOrderLine_Properties.COL_ArticleNo" ) );
	}

	[Fact]
	public void Import_RewritesTheLinesOfAnExistingOrder()
	{
		// Both imports carry reference WEB-1, so the second finds the same order. It returns the
		// same number and replaces the three lines with D alone.
		var created = _folder.Import( Order( "WEB-1", "A", "B", "C" ) );
		var updated = _folder.Import( Order( "WEB-1", "D" ) );

		Assert.Equal( created, updated );
		Assert.Equal( new[] { "D" }, _folder.OrderLines( "BC_SalesOrder", updated, "CustomerOrderLine_Properties.COL_ArticleNo" ) );
	}

	[Fact]
	public void Import_TurnsAnErrorCodeIntoAVismaErrorException()
	{
		// "cheap" does not convert to ART_Price's double, and the import raises a
		// VismaErrorException whose message quotes the value.
		var error = Assert.Throws<VismaErrorException>( () => _folder.Import( Article( "", "<ART_Price>cheap</ART_Price>" ) ) );
		Assert.Contains( "'cheap'", error.Message );

		// skipError="true" lets the import go past the bad price and still set the name.
		_folder.Import( Article( "", """<ART_Price skipError="true">cheap</ART_Price><ART_Name>Skipped price</ART_Name>""" ) );
		Assert.Equal( "Skipped price", ArticleName( "A1" ) );

		// With null arguments the resource text keeps its {0} placeholder unformatted.
		Assert.Contains( "Invalid input, expected '{0}'", VismaErrorException.CreateWithResource( 17, null ).Message );
	}

	public void Dispose() => _folder.Dispose();
}
