// STAND-IN: the client of the web shop's back-end service, which is not on these machines.
// It keeps the back end's data as files in one folder (SettingsBase.BackEndFolder):
//   CustomerNumbers/<billing contact>   the customer number saved for that contact
//   Orders/<order id>.xml                the vendor prices of an order's lines (OrderData XML)
//   <upload handler>/<file name>        the files handed over by the export
using System.IO;
using System.Linq;
using Selletec.ErpLink.Contracts.Data;

namespace Selletec.ErpLink
{
	public class ServiceAgent
	{
		private readonly string _folder;

		public static ServiceAgent Current { get; set; }

		public ServiceAgent( string folder )
		{
			_folder = folder ?? ".";
		}

		public void SaveCustomerNumber( string billingContactNumber, string customerNumber )
		{
			File.WriteAllText( CreatePath( "CustomerNumbers", billingContactNumber ), customerNumber );
		}

		/// <summary>
		/// Gives each line of the order its cheapest vendor
		/// </summary>
		public OrderData GetOrderLinesMinCostVendor( int orderId )
		{
			var prices = new OrderData();
			prices.ReadXml( Path.Combine( _folder, "Orders", orderId + ".xml" ) );

			var result = new OrderData();
			foreach ( var vendor in prices.Vendor )
				result.Vendor.ImportRow( vendor );

			foreach ( var line in prices.OrderLine.Where( l => !l.IsVendorIdNull() ).GroupBy( l => l.OrderLineId ) )
				result.OrderLine.ImportRow( line.OrderBy( l => l.Cost ).First() );

			return result;
		}

		public void Upload( string uploadHandlerName, string fileName, string content )
		{
			File.WriteAllText( CreatePath( uploadHandlerName, fileName ), content );
		}

		private string CreatePath( string folder, string fileName )
		{
			string path = Path.Combine( _folder, folder );
			Directory.CreateDirectory( path );
			return Path.Combine( path, fileName );
		}
	}
}
