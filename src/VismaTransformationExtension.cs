/*
 * Exposes lookups against business components, obtained by name from a component factory, as
 * public methods that return plain values or XPath node sets. Single-value lookups position a
 * component via ComponentHelper with an optional filter and sort order, then read one field,
 * returning an empty string when nothing matches. FIFO data is built by walking an article's stock
 * lots in a warehouse in creation order, taking each lot's unreserved quantity until the request
 * is covered, and writing the lots and any uncovered remainder as XML. InStock combines these
 * checks per article, and GetUnusedCustomerNumber bisects a number range against existing
 * customers.
 */
using System;
using System.Data;
using System.Reflection;
using System.Diagnostics;
using System.Xml;
using System.Xml.XPath;
using System.Linq;
using System.Text.RegularExpressions;

using Selletec.ErpLink.Contracts.Data;

namespace Selletec.ErpLink.VismaGlobal
{
    public class VismaTransformationExtension
    {
        /// <summary>
        /// This article id bypasses the FIFO component: FetchNextEntry returns synthetic lots built
        /// from this and the next two constants instead of reading stock.
        /// </summary>
        private const string TEST_ARTICLE = "VELROZA_FIFO_TEST_ARTICLE";
        private const double TEST_ENTRY_PRICE = 10;
        private const int TEST_ENTRY_QUANTITY = 2;

        private readonly ComponentFactory _factory;
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger( typeof( VismaTransformationExtension ) );
        private readonly bool _enablePurchaseProcessing;
        /// <summary>
        /// Shared by CreateTestEntry to give synthetic lots random ids; seeded from the tick count
        /// when the type is initialised.
        /// </summary>
        private static readonly Random _random = new Random( Environment.TickCount );

        public VismaTransformationExtension( ComponentFactory componentFactory, bool enablePurchaseProcessing )
        {
            // The factory is required because every lookup below obtains its component from it.
            if ( componentFactory == null )
                throw new ArgumentNullException( "componentFactory" );

            _factory = componentFactory;
            _enablePurchaseProcessing = enablePurchaseProcessing;
        }

        public bool IsPurchaseProcessingEnabled()
        {
            return _enablePurchaseProcessing;
        }

        public string GetVersion()
        {
            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            return ver.Major + "." + ver.Minor;
        }

        /// <summary>
        /// Get unused unique number for a customer.
        /// </summary>
        /// <param name="minNumber">Start of the serach range</param>
        /// <param name="maxNumber">End of the search range</param>
        /// <returns>Unused customer number</returns>
        public int GetUnusedCustomerNumber( int minNumber, int maxNumber )
        {
            _log.Debug( string.Format( "GetUnusedCustomerNumber( {0}, {1} )", minNumber, maxNumber ) );

            IComponentProvider component = _factory.GetComponent( "BC_Customer" );

            // The bisection relies on used numbers forming an unbroken run that starts at
            // minNumber: left moves onto numbers found taken, right onto numbers found free, so it
            // finds the end of that run and not an arbitrary gap.
            int left = minNumber;
            int right = maxNumber;

            // The loop stops when left and right are adjacent. Example: numbers 10000 to 10003 are
            // taken and the range is 10000..10010; the probes 10005, 10002, 10003 and 10004 leave
            // right = 10004. Because right always stays above left, minNumber itself is never
            // returned.
            while ( left + 1 < right )
            {
                int newValue = ( right + left ) / 2;

                if ( CheckCustomerExists( component, newValue ) )
                    left = newValue;
                else
                    right = newValue;
            }

            // Right may never have been probed, e.g. when every midpoint was taken and right is
            // still maxNumber, or when the range is too narrow for the loop to run, so it is
            // checked once more here.
            if ( CheckCustomerExists( component, right ) )
                throw new VismaErrorException( string.Format(
                    "Can not find unused customer number in range {0} to {1}.", minNumber, maxNumber ) );

            _log.Debug( string.Format( "Result:  {0}", right ) );
            return right;
        }

        /// <summary>
        /// Find in provided component first field with last value by regular mask laying in 
        /// provided sorting order and fits reg.expression mask.
        /// </summary>
        public object GetLastValueByMask( string component, string field, string orderExpression, string pattern )
        {
            if ( string.IsNullOrEmpty( component ) )
                throw new ArgumentException( "is null or empty", "component" );
            if ( string.IsNullOrEmpty( field ) )
                throw new ArgumentException( "is null or empty", "field" );

            _log.Debug( string.Format( "GetLastValueByMask('{0}','{1}','{2}','{3}')", component, field, orderExpression, pattern ) );
            // The pattern is compiled before any component is fetched, so a null or malformed
            // pattern throws before any lookup is made.
            Regex regex = new Regex( pattern );
            IComponentProvider comp = _factory.GetComponent( component );

            // Positions on the last record in orderExpression order, with no filter; an empty
            // component yields string.Empty rather than null.
            if ( !ComponentHelper.Find( comp, null, orderExpression, SearchMethod.FetchLast ) )
                return string.Empty;

            // Walks backwards from the last record and returns the first field value whose string
            // form matches. IsMatch is unanchored, so a pattern needs ^ or $ to match a whole
            // prefix or suffix.
            do
            {
                object value = ComponentHelper.GetValue( comp, field );

                if ( value != null &&
                    regex.IsMatch( value.ToString() ) )
                {
                    _log.Debug( "Found value by mask: " + value );
                    return value;
                }
            }
            while ( ComponentHelper.FetchPrevious( comp ) );

            _log.Debug( "Value not found" );
            return string.Empty;
        }

        /// <summary>
        /// Get last value in database by component name and field
        /// </summary>
        /// <param name="component">BC name to use</param>
        /// <param name="field">Component composite object field name</param>
        /// <returns>Last value</returns>
        public object GetLastValue( string component, string field )
        {
            _log.Debug( string.Format( "GetLastValue('{0}','{1}' )", component, field ) );
            
            // No filter, last record in the component's default order; string.Empty comes back for
            // no records or a null field.
            object val = GetValue( component, field, null, SearchMethod.FetchLast );
            
            _log.Debug( "Result: " + val );
            return val;
        }

        /// <summary>
        /// Get value from bc component using given filter and serachmethod.
        /// </summary>
        /// <param name="component">BC name to use (i.g. "BC_Customer")</param>
        /// <param name="field">Component composite object field name</param>
        /// <param name="filter">Filter (i.g. "Customer_Properties.CUS_CustomerNo=10000" or "Customer_Properties.CUS_CustomerNo=10000__Customer_Properties.CUS_Administrator=3" )</param>
        /// <param name="searchMethod">Search method</param>
        /// <returns>Fetched value</returns>
        public object GetValue( string component, string field, string filter, string searchMethod )
        {
            _log.Debug( string.Format( "GetValue('{0}','{1}',{2},{3}", component, field, filter, searchMethod ) );
            // Enum.Parse is case-sensitive here, so "fetchlast" or an unknown name throws
            // ArgumentException.
            object value = GetValue( component, field, filter, ( SearchMethod )Enum.Parse( typeof( SearchMethod ), searchMethod ) );
            _log.Debug( "Result: " + value );
            return value;
        }

        public XPathNodeIterator GetMinCostVendorData( int orderId )
        {
            _log.DebugFormat( "GetMinCostVendorData( OrderId = {0} )", orderId );

            // Order lines come from the service agent, not from a business component.
            OrderData orderData = ServiceAgent.Current.GetOrderLinesMinCostVendor( orderId );

            XmlDocument doc = new XmlDocument();
            // One navigator over the empty document is used both to write the XML through
            // AppendChild and to return the result.
            XPathNavigator nav = doc.CreateNavigator();
            if ( nav == null )
                throw new InvalidOperationException( "XML navigator is a null reference." );

            // The writer must be closed before Select so that the appended content is in the
            // document.
            using ( XmlWriter writer = nav.AppendChild() )
            {
                WriteMinCostVendorXml( orderData, writer );
            }

            _log.Debug( "Created MinCostVendorData:\n" + doc.InnerXml );
            // Selecting the root gives the caller an iterator that must be moved once to reach the
            // document node.
            return nav.Select( "/" );
        }

        /// <summary>
        /// Writes one OrderLine element per line that has a vendor, with the line id as an
        /// attribute and Cost, VendorId and an optional VendorCode as children. Lines without a
        /// vendor are left out entirely.
        /// </summary>
        private static void WriteMinCostVendorXml( OrderData data, XmlWriter writer )
        {
            writer.WriteStartElement( "OrderLines" );

            foreach ( OrderData.OrderLineRow orderLine in data.OrderLine )
            {
                if ( orderLine.IsVendorIdNull() )
                    continue;

                writer.WriteStartElement( "OrderLine" );

                writer.WriteAttributeString( "id", Convert.ToString( orderLine.OrderLineId ) );
                // XmlConvert writes the cost in culture-invariant XML number form.
                writer.WriteElementString( "Cost", XmlConvert.ToString( orderLine.Cost ) );
                writer.WriteElementString( "VendorId", Convert.ToString( orderLine.VendorRow.Id ) );

                if ( !orderLine.VendorRow.IsCodeNull() )
                {
                    writer.WriteElementString( "VendorCode", orderLine.VendorRow.Code );
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Get data in XML format based on fifo-structure.
        /// This function used for complex fifo reservation process via sequential polling
        /// fifo-structure.
        /// </summary>
        /// <param name="warehouseNo">Warehouse number</param>
        /// <param name="articleId">Article number</param>
        /// <param name="quantity">Quantity required to obtain</param>
        /// <returns>XML fifo data</returns>
        public XPathNodeIterator GetFifoData( int warehouseNo, string articleId, int quantity )
        {
            _log.DebugFormat( "GetFifoData( WarehouseNo = {0}, ArticleNo = {1}, Quantity = {2} )",
                warehouseNo, articleId, quantity );

            XmlDocument doc = new XmlDocument();
            XPathNavigator nav = doc.CreateNavigator();
            if ( nav == null )
                throw new InvalidOperationException( "XML navigator is a null reference." );

            using ( XmlWriter writer = nav.AppendChild() )
            {
                WriteFifoXml( writer, warehouseNo, articleId, quantity );
            }

            _log.Debug( "Created FifoData:\n" + doc.InnerXml );
            return nav.Select( "/" );
        }

        /// <summary>
        /// Example: quantity 5 with lots of 3 and 4 free units writes entries of 3 and 2 and no
        /// remainder; with only the 3-unit lot it writes 3 and then Remainder 2.
        /// </summary>
        protected void WriteFifoXml( XmlWriter writer, int warehouseNo, string articleId, int quantity )
        {
            writer.WriteStartElement( "FifoData" );

            int remq = quantity;
            IComponentProvider compFifo = _factory.GetComponent( "BC_Fifo" );
            // The first call does a filtered search; later calls fetch the next record from
            // wherever the same component is positioned, so that position carries the walk between
            // iterations.
            bool firstFetch = true;

            // Runs at least once even for quantity 0 or below; the first lot is then capped to
            // that amount, nothing is written, and the loop stops with no Remainder.
            do
            {
                FifoEntry entry = FetchNextEntry( warehouseNo, articleId, remq, firstFetch, compFifo );
                if ( entry == null )
                    break;
                firstFetch = false;

                // A lot whose units are all reserved yields zero or less, so it is skipped without
                // reducing remq and the walk goes on to the next lot.
                if ( entry.Quantity > 0 )
                {
                    WriteFifoEntry( writer, entry );
                    remq -= entry.Quantity;
                }
            }
            while ( remq > 0 );

            if ( remq > 0 )
                WriteRemainder( writer, remq );

            writer.WriteEndElement();
        }

        /// <summary>
        /// Trys to get next entry with "Fifo_Properties" by warehouseNo and article id.
        /// Constructs object using field values, min of qty and price.
        /// </summary>
        private static FifoEntry FetchNextEntry( int warehouseNo, string articleId, int quantity, bool firstFetch, IComponentProvider provider )
        {
            // A negative warehouse number ends the walk at once, so the whole requested quantity
            // becomes the Remainder.
            if ( warehouseNo < 0 )
                return null;

            // For the test article the provider is never touched and each call returns a fresh
            // synthetic lot, so firstFetch has no effect.
            if ( articleId == TEST_ARTICLE )
            {
                return CreateTestEntry( quantity );
            }

            // The first call searches by warehouse and article in creation order; later calls move
            // to the next record from the component's current position. Either failing ends the
            // walk.
            if ( firstFetch
                ? !FetchFirstFifoEntry( warehouseNo, articleId, provider )
                : !ComponentHelper.FetchNext( provider ) )
                return null;

            // The (int) cast unboxes directly, so this field must come back as a boxed int; the
            // fields below go through Convert and accept other numeric types.
            int lotEntryNo = ( int )ComponentHelper.GetValue(
                provider, ComponentHelper.ParseFieldEnum( "Fifo_Properties", "FIF_LotEntryNo" ) );

            int unitInStock = Convert.ToInt32(
                ComponentHelper.GetValue(
                    provider, ComponentHelper.ParseFieldEnum( "Fifo_Properties", "FIF_UnitInStock" ) ) );

            int qtyReserved = Convert.ToInt32(
                ComponentHelper.GetValue(
                    provider, ComponentHelper.ParseFieldEnum( "Fifo_Properties", "FIF_QtyReserved" ) ) );

            // Free units of the lot, e.g. 10 in stock with 7 reserved gives 3.
            int entq = unitInStock - qtyReserved;

            double confirmedPrice = Convert.ToDouble(
                ComponentHelper.GetValue(
                    provider, ComponentHelper.ParseFieldEnum( "Fifo_Properties", "FIF_ConfirmedPurchasePrice" ) ) );

            double purchasePrice = Convert.ToDouble(
                ComponentHelper.GetValue(
                    provider, ComponentHelper.ParseFieldEnum( "Fifo_Properties", "FIF_PurchasePrice" ) ) );

            // Quantity is capped at what is still needed, and the confirmed price is used whenever
            // it is positive, otherwise the purchase price. Example: 3 free, 2 needed, confirmed
            // 0, purchase 12.5 gives a lot of 2 at 12.5.
            return new FifoEntry( lotEntryNo, Math.Min( entq, quantity ), confirmedPrice > 0 ? confirmedPrice : purchasePrice );
        }

        /// <summary>
        /// Returning null when exactly 1 unit is still needed ends the walk. So quantity 5 yields
        /// entries of 2 and 2 and then Remainder 1, while quantity 4 yields 2 and 2 with no
        /// remainder.
        /// </summary>
        private static FifoEntry CreateTestEntry( int quantity )
        {
            if ( quantity == 1 )
                return null;

            return new FifoEntry( _random.Next(), Math.Min( TEST_ENTRY_QUANTITY, quantity ), TEST_ENTRY_PRICE );
        }

        private static void WriteFifoEntry( XmlWriter writer, FifoEntry entry )
        {
            writer.WriteStartElement( "FifoEntry" );

            // EntryNo is the lot number, or a random number for the test article; Price uses
            // culture-invariant XML form.
            writer.WriteElementString( "EntryNo", Convert.ToString( entry.Id ) );
            writer.WriteElementString( "Quantity", Convert.ToString( entry.Quantity ) );
            writer.WriteElementString( "Price", XmlConvert.ToString( entry.Price ) );

            writer.WriteEndElement();
        }

        /// <summary>
        /// InStock treats the mere presence of this element as out of stock, whatever its quantity.
        /// </summary>
        private static void WriteRemainder( XmlWriter writer, int quantity )
        {
            writer.WriteStartElement( "Remainder" );
            writer.WriteElementString( "Quantity", Convert.ToString( quantity ) );
            writer.WriteEndElement();
        }

        /// <summary>
        /// Filters on warehouse and article, both passed as strings, and positions on the earliest
        /// record ordered by Created; returns false when no lot matches.
        /// </summary>
        private static bool FetchFirstFifoEntry( int warehouseNo, string articleId, IComponentProvider provider )
        {
            Filter filter = new Filter( new[]
            {
                new FilterItem( ComponentHelper.ParseFieldEnum( "Fifo_Properties", "FIF_WareHouseNo" ), Convert.ToString( warehouseNo ) ),
                new FilterItem( ComponentHelper.ParseFieldEnum( "Fifo_Properties", "FIF_ArticleNo" ), articleId )
            } );

            return ComponentHelper.Find( provider, filter, "Created", SearchMethod.FetchFirst );
        }

        /// <summary>
        /// Get first entry with "Fifo_Properties" by warehouceNo and article id.
        /// </summary>
        /// <param name="warehouceNo">Warehouce number</param>
        /// <param name="articleId">Article number</param>
        /// <returns>First entry string-based identifier</returns>
        public string GetFifoEntry( int warehouceNo, string articleId )
        {
            _log.Debug( string.Format( "GetFifoEntry( {0}, '{1}' )", warehouceNo, articleId ) );

            IComponentProvider component = _factory.GetComponent( "BC_Fifo" );
            // This goes through the component's own GetFirstFifoRecord rather than the filtered
            // search used for FIFO data; any non-zero status means no record, otherwise the lot
            // number is read from the current record.
            if ( component.GetFirstFifoRecord( warehouceNo, articleId ) != 0 )
            {
                _log.Debug( "Entry not found" );
                return string.Empty;
            }

            int lotEntryNo = ( int )ComponentHelper.GetValue( component, "Fifo_Properties.FIF_LotEntryNo" );
            _log.Debug( string.Format( "Found entry: {0}", lotEntryNo ) );

            // A string is returned so that "not found" can be shown as an empty string.
            return Convert.ToString( lotEntryNo );
        }

        /// <summary>
        /// Get quantity of first entry with "Fifo_Properties" by warehouceNo and article id.
        /// </summary>
        /// <param name="warehouceNo">Warehouce number</param>
        /// <param name="articleId">Article number</param>
        /// <returns>Quantity of first entry</returns>
        public int GetFifoQty( int warehouceNo, string articleId )
        {
            _log.Debug( string.Format( "GetFifoQty( {0}, '{1}' )", warehouceNo, articleId ) );

            IComponentProvider component = _factory.GetComponent( "BC_Fifo" );
            if ( component.GetFirstFifoRecord( warehouceNo, articleId ) != 0 )
            {
                _log.Debug( "Entry not found" );
                // Zero is returned both when no lot exists and when the lot's quantity is zero.
                return 0;
            }

            // This reads the purchased quantity, not the unreserved stock that GetFifoData works
            // with.
            int qty = Convert.ToInt32( ComponentHelper.GetValue(
                                component,
                                "Fifo_Properties.FIF_PurchaseQuantity" ) );

            _log.Debug( string.Format( "Found entry with PurchaseQuantity: {0}", qty ) );

            return qty;
        }

        /// <summary>
        /// Get purchase price of first entry with "Fifo_Properties" by 
        /// warehouceNo and article id.
        /// </summary>
        /// <param name="warehouceNo">Warehouce number</param>
        /// <param name="articleId">Article number</param>
        /// <returns>Confirmed purchase price of first entry</returns>
        public double GetFifoConfirmedPurchasePrice( int warehouceNo, string articleId )
        {
            _log.Debug( string.Format( "GetFifoConfirmedPurchasePrice( {0}, '{1}' )", warehouceNo, articleId ) );

            IComponentProvider component = _factory.GetComponent( "BC_Fifo" );
            if ( component.GetFirstFifoRecord( warehouceNo, articleId ) != 0 )
            {
                _log.Debug( "Entry not found" );
                return 0;
            }

            // The confirmed price is returned as stored, without the fallback to the purchase
            // price that FetchNextEntry applies when it is not positive.
            double val = Convert.ToDouble( ComponentHelper.GetValue(
                                component,
                                "Fifo_Properties.FIF_ConfirmedPurchasePrice" ) );

            _log.Debug( string.Format( "Found entry with ConfirmedPurchasePrice = {0}", val ) );

            return val;
        }

        public double GetFifoPurchasePrice( int warehouceNo, string articleId )
        {
            _log.Debug( string.Format( "GetFifoPurchasePrice( {0}, '{1}' )", warehouceNo, articleId ) );

            IComponentProvider component = _factory.GetComponent( "BC_Fifo" );
            if ( component.GetFirstFifoRecord( warehouceNo, articleId ) != 0 )
            {
                _log.Debug( "Entry not found" );
                return 0;
            }

            // Same first-record lookup as the confirmed-price variant; 0 means either no lot or a
            // zero price.
            double val = Convert.ToDouble( ComponentHelper.GetValue(
                                component,
                                "Fifo_Properties.FIF_PurchasePrice" ) );

            _log.Debug( string.Format( "Found entry with PurchasePrice = {0}", val ) );

            return val;
        }

        /// <summary>
        /// Checks if all specified articles in stock
        /// Articles specified in "&lt;articleNo&gt;:&lt;Qty&gt;;&lt;articleNo&gt;:&lt;qty&gt;..." format (i.g.: "EKSTRA:1;FELIX:2;RAMBO:3")
        /// </summary>
        /// <param name="warehouceNo">Warehouce number</param>
        /// <param name="articlesInfo">Articles info</param>
        /// <returns>true - all articles in the list are in stock, false - at least one of articles is not in stock</returns>
        public bool InStock( int warehouceNo, string articlesInfo )
        {
            if ( articlesInfo == null )
                throw new ArgumentNullException( "articlesInfo" );

            _log.Debug( string.Format( "InStock( {0}, '{1}' )", warehouceNo, articlesInfo ) );

            // Empty segments from doubled or trailing semicolons are dropped, so "A:1;;B:2;"
            // checks two articles and an empty string returns true.
            string[] articles = articlesInfo.Split( new[] { ';' }, StringSplitOptions.RemoveEmptyEntries );
            foreach ( string article in articles )
            {
                try
                {
                    // Only the first two colon-separated parts are used. A segment without a colon
                    // makes info[1] throw IndexOutOfRangeException, which passes through
                    // unwrapped; only a non-numeric quantity is rewrapped below.
                    string[] info = article.Split( ':' );
                    string fifoEntry = this.GetFifoEntry( warehouceNo, info[ 0 ] );
                    // An article with no FIFO lot at all returns false without building FIFO data.
                    if ( string.IsNullOrEmpty( fifoEntry ) )
                        return false;

                    // Builds the full reservation walk for the requested quantity; any Remainder
                    // means the free units across all lots fall short. Example: "FELIX:5" with
                    // free lots of 3 and 1 gives Remainder 1, so the result is false.
                    XPathNodeIterator fifoData = this.GetFifoData( warehouceNo, info[ 0 ], int.Parse( info[ 1 ] ) );
                    // MoveNext positions on the document root, from which FifoData/Remainder is
                    // resolved.
                    if ( fifoData.MoveNext() && fifoData.Current.SelectSingleNode( "FifoData/Remainder" ) != null )
                        return false;
                }
                catch ( FormatException e )
                {
                    throw new ApplicationException(
                        "Wrong 'articleInfo' format, expected string in this format: '<articleNo>:<Qty>;...'", e );
                }
            }

            _log.Debug( "All articles in stock" );

            return true;
        }

        /// <summary>
        /// Get value from bc component using given filter and serachmethod.
        /// </summary>
        /// <param name="component">BC name to use (i.g. "BC_Customer")</param>
        /// <param name="field">Component composite object field name</param>
        /// <param name="filter">Filter (i.g. "Customer_Properties.CUS_CustomerNo=10000" or "Customer_Properties.CUS_CustomerNo=10000__Customer_Properties.CUS_Administrator=3" )</param>
        /// <param name="searchMethod">Search method</param>
        /// <returns>Fetched value</returns>
        protected object GetValue( string component, string field, string filter, SearchMethod searchMethod )
        {
            if ( string.IsNullOrEmpty( component ) )
                throw new ArgumentException( "is null or empty", "component" );
            if ( string.IsNullOrEmpty( field ) )
                throw new ArgumentException( "is null or empty", "field" );

            IComponentProvider comp = _factory.GetComponent( component );
            // A null or empty filter means no restriction; the sort order is left to the component
            // because no order expression is passed.
            Filter f = string.IsNullOrEmpty( filter )
                ? new Filter()
                : Filter.Parse( filter );

            if ( !ComponentHelper.Find( comp, f, null, searchMethod ) )
                return string.Empty;

            // A missing record and a null field both become string.Empty, so callers can't tell
            // them apart.
            return ComponentHelper.GetValue( comp, field ) ?? string.Empty;
        }
        
        /// Purpose: used to find the first aoivailable unique number in GetUnusedCustomerNumber() method above 
        private static bool CheckCustomerExists( IComponentProvider component, int customerNumber )
        {
            // Each call filters on the customer number as a string and moves the component that
            // the bisection passes in.
            Filter filter = new Filter( new[]
            {
                new FilterItem( ComponentHelper.ParseFieldEnum( "Customer_Properties", "CUS_CustomerNo" ), Convert.ToString( customerNumber ) )
            } );
            return ComponentHelper.FindByFilter( component, filter );
        }
    }
}
