/*
 * Holds the state that every component importer in one import run shares: the component factory
 * and a key/value store. The sales order number is kept in that store under a fixed key.
 */
using System;
using System.Collections.Generic;
using log4net;

namespace Selletec.ErpLink.VismaGlobal
{
	public class ImportContext
	{
		private const string SALES_ORDER_NUMBER_KEY = "OrderNumber";

		private readonly Dictionary<string, object> _values;

		private readonly ComponentFactory _factory;

		public ComponentFactory Factory
		{
			get { return _factory; }
		}

		public string SalesOrderNumber
		{
			// Read with required: false, so it is null until a sales order number has been stored.
			get { return (string)GetValue( SALES_ORDER_NUMBER_KEY, required: false ); }
			set { StoreValue( SALES_ORDER_NUMBER_KEY, value ); }
		}

		public ImportContext( ComponentFactory factory )
		{
			if ( factory == null )
				throw new ArgumentNullException( "factory" );

			_factory = factory;
			// Keys ignore case: "ordernumber" and "OrderNumber" refer to the same entry.
			_values = new Dictionary<string, object>( StringComparer.InvariantCultureIgnoreCase );
		}

		public void StoreValue( string key, object value )
		{
			if ( key == null )
				throw new ArgumentNullException( "key" );

			// Null values are rejected, so a null from a non-required GetValue always means the
			// key is absent.
			if ( value == null )
				throw new ArgumentNullException( "value" );

			_log.Debug( string.Format( "StoreValue({0},{1})", key, value ) );

			// The indexer replaces any value already stored under the key.
			_values[ key ] = value;
		}

		public object GetValue( string key )
		{
			return GetValue( key, required: true );
		}

		public object GetValue( string key, bool required )
		{
			object value;

			// When the key is missing and not required, value stays null and is returned.
			if ( !_values.TryGetValue( key, out value ) && required )
				throw new ApplicationException( string.Format( "Stored value not found. [Key: \"{0}\"]", key ) );

			return value;
		}

		private static readonly ILog _log = LogManager.GetLogger( typeof( ImportContext ) );
	}
}
