/*
 * Tests the lookup functions of the Visma transformation extension against component data imported
 * into a temporary test folder. Each test first imports components, either the example file or
 * inline XML, and then asks a freshly built extension for values. xUnit creates a new instance for
 * each test, so every test gets its own folder, which Dispose releases afterwards.
 */
using Xunit;

namespace Selletec.ErpLink.VismaGlobal.Tests;

public sealed class TransformationTests : IDisposable
{
	private readonly TestFolder _folder = new();

	/// <summary>
	/// Each call opens a new factory on the folder, so an extension built after a later import sees
	/// the newly imported data.
	/// </summary>
	private VismaTransformationExtension Extension() => new( _folder.OpenFactory(), false );

	private void ImportExample()
	{
		// The copy has to come first, because the import reads the file from inside the folder.
		_folder.CopyExample( "components.xml" );
		_folder.Import( File.ReadAllText( _folder.File( "components.xml" ) ) );
	}

	[Fact]
	public void Import_WithTheExampleXsltImportsWhatItsFunctionsFound()
	{
		ImportExample();
		foreach ( var name in new[] { "VismaGlobal.xslt.xml", "order.xslt", "order.xml", "backend/Orders/7.xml" } )
			_folder.CopyExample( name );

		// The output "2" is the number of the sales order created, which the next assertions look
		// up.
		var run = _folder.Run( "import", "order.xml", "-settings", "VismaGlobal.xslt.xml", "-enablePurchaseProcessing" );

		Assert.Equal( (0, "2"), (run.ExitCode, run.Output) );
		// The order gets three lines, and the third has no lot entry number.
		Assert.Equal( new[] { "1", "2", "" }, _folder.OrderLines( "BC_SalesOrder", "2", "CustomerOrderLine_Properties.COL_LotEntryNo" ) );
		Assert.Equal( new[] { "3", "1", "1" }, _folder.OrderLines( "BC_SalesOrder", "2", "CustomerOrderLine_Properties.COL_Quantity" ) );
		Assert.Equal( "2", Extension().GetValue( "BC_SalesOrder", "CustomerOrder_Properties.COR_CustomerNo", "CustomerOrder_Properties.COR_OrderNo=2", "FetchFirst" ).ToString() );
		Assert.Equal( "2", Extension().GetValue( "BC_PurchaseOrder", "PurchaseOrder_Properties.POR_SupplierNo", "PurchaseOrder_Properties.POR_YourReference=WEB-1002-11", "FetchFirst" ).ToString() );
		Assert.Equal( new[] { "78.5" }, _folder.OrderLines( "BC_PurchaseOrder", "1", "PurchaseOrderLine_Properties.POL_Price" ) );
	}

	[Fact]
	public void GetUnusedCustomerNumber_FindsTheTopOfTheRangeAndFailsOnAFullRange()
	{
		_folder.Import( """
			<components>
			  <bc_customer enum="Customer_Properties" uniqueKey="CUS_CustomerNo"><CUS_CustomerNo>1</CUS_CustomerNo></bc_customer>
			  <bc_customer enum="Customer_Properties" uniqueKey="CUS_CustomerNo"><CUS_CustomerNo>2</CUS_CustomerNo></bc_customer>
			  <bc_customer enum="Customer_Properties" uniqueKey="CUS_CustomerNo"><CUS_CustomerNo>3</CUS_CustomerNo></bc_customer>
			</components>
			""" );

		// With customers 1 to 3 in place, ranges 1–4 and 2–90 both give 4, the next number above
		// the highest used one.
		Assert.Equal( 4, Extension().GetUnusedCustomerNumber( 1, 4 ) );
		Assert.Equal( 4, Extension().GetUnusedCustomerNumber( 2, 90 ) );
		// Every number from 1 to 3 is taken, so the call throws instead of returning a number.
		Assert.Throws<VismaErrorException>( () => Extension().GetUnusedCustomerNumber( 1, 3 ) );
	}

	[Fact]
	public void GetFifoData_TakesTheOldestLotsFirstAndGivesTheRemainder()
	{
		ImportExample();

		// Asking for 10 units takes lot 1 (3 units at 80) and then lot 2 (5 units at 85). The 2
		// units those lots cannot cover are reported as the remainder.
		var data = Extension().GetFifoData( 1, "EKSTRA", 10 );
		// The navigator has to be advanced before Current holds the result.
		data.MoveNext();

		// Spaces and line breaks are stripped so that the comparison does not depend on how the
		// XML is formatted.
		Assert.Equal(
			"<FifoData><FifoEntry><EntryNo>1</EntryNo><Quantity>3</Quantity><Price>80</Price></FifoEntry>" +
			"<FifoEntry><EntryNo>2</EntryNo><Quantity>5</Quantity><Price>85</Price></FifoEntry>" +
			"<Remainder><Quantity>2</Quantity></Remainder></FifoData>",
			data.Current.InnerXml.Replace( " ", "" ).Replace( "\n", "" ).Replace( "\r", "" ) );
		Assert.Equal( "1", Extension().GetFifoEntry( 1, "EKSTRA" ) );
		Assert.Equal( "", Extension().GetFifoEntry( 2, "EKSTRA" ) );
	}

	[Fact]
	public void InStock_AnswersWhetherTheLotsOfEveryArticleHoldItsQuantity()
	{
		ImportExample();

		// The lots of EKSTRA hold 3 + 5 = 8 units, so 8 fits and 9 does not.
		Assert.True( Extension().InStock( 1, "EKSTRA:8" ) );
		Assert.False( Extension().InStock( 1, "EKSTRA:9" ) );
		// The whole request fails because FITTING cannot be covered, even though EKSTRA:2 alone
		// would fit.
		Assert.False( Extension().InStock( 1, "EKSTRA:2;FITTING:1" ) );
	}

	[Fact]
	public void GetValue_FindsByFilterFirstOrLastAndAnswersEmptyWhenNothingMatches()
	{
		ImportExample();
		var extension = Extension();

		Assert.Equal( "Ekstra winter tyre", extension.GetValue( "BC_Article", "Article_Properties.ART_Name", "Article_Properties.ART_ArticleNo=EKSTRA", "FetchFirst" ) );
		Assert.Equal( "", extension.GetValue( "BC_Article", "Article_Properties.ART_Name", "Article_Properties.ART_ArticleNo=NONE", "FetchFirst" ) );
		Assert.Equal( 1, extension.GetValue( "BC_Fifo", "Fifo_Properties.FIF_LotEntryNo", null, "FetchFirst" ) );
		var fifo = _folder.OpenFactory().GetComponent( "BC_Fifo" );
		// The component is moved to its last record before the search. Find with FetchFirst still
		// returns lot 1, so the search does not depend on the current position.
		fifo.bcFetchLast( 0 );
		Assert.True( ComponentHelper.Find( fifo, new Filter(), null, SearchMethod.FetchFirst ) );
		Assert.Equal( 1, ComponentHelper.GetValue( fifo, "Fifo_Properties.FIF_LotEntryNo" ) );
		Assert.Equal( 2, extension.GetLastValue( "BC_Fifo", "Fifo_Properties.FIF_LotEntryNo" ) );
		Assert.Equal( 1, extension.GetLastValueByMask( "BC_Fifo", "Fifo_Properties.FIF_LotEntryNo", "FIF_PurchasePrice", "^1$" ) );

		_folder.Import( """
			<components>
			  <bc_fifo enum="Fifo_Properties" uniqueKey="FIF_LotEntryNo"><FIF_LotEntryNo>3</FIF_LotEntryNo><FIF_UnitInStock>3</FIF_UnitInStock><FIF_PurchasePrice>90</FIF_PurchasePrice></bc_fifo>
			</components>
			""" );
		// Two conditions joined by "__" must both match, and together they select only the newly
		// imported lot 3.
		Assert.Equal( 3, Extension().GetValue( "BC_Fifo", "Fifo_Properties.FIF_LotEntryNo", "Fifo_Properties.FIF_UnitInStock=3__Fifo_Properties.FIF_PurchasePrice=90", "FetchFirst" ) );
	}

	public void Dispose() => _folder.Dispose();
}
