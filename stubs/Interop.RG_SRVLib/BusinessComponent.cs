// STAND-IN for a business component of Visma Global's server: one table of records, moves over it,
// the values set for searches and new records, and the current record (with its lines, for orders).
using System;
using System.Collections.Generic;
using System.Linq;

namespace RG_SRVLib
{
	public class BusinessComponent
	{
		private const int OK = 0;
		private const int NOT_FOUND = 1;
		private const int INVALID_VALUE = 2;
		private const int NO_RECORD = 3;

		private readonly GlobalServerComponentClass _server;
		private readonly List<Record> _table;
		private readonly Type _fields;
		private readonly Type _lineFields;
		private readonly int _key;

		private readonly Dictionary<int, object> _set = new Dictionary<int, object>();
		private Dictionary<int, object> _filter = new Dictionary<int, object>();
		private int? _order;
		private List<Record> _view;
		private int _position = -1;

		private Record _current;
		private Dictionary<int, object> _values;
		private List<Dictionary<int, object>> _lines;
		private int _line = -1;

		private int _messageId;
		private string _message;

		internal BusinessComponent( GlobalServerComponentClass server, List<Record> table, Type fields, Type lineFields )
		{
			_server = server;
			_table = table;
			_fields = fields;
			_lineFields = lineFields;
			_key = (int)Enum.GetValues( fields ).GetValue( 0 );
		}

		public int bcEstablishData() { return 1; }

		public int bcBindData() { return -1; }

		public int bcGetKeyField() { return _key; }

		public string bcGetMessageText( int iMessageID )
		{
			return iMessageID == _messageId ? _message : string.Empty;
		}

		#region values

		public void bcGetValue( int iObjectID, out object value )
		{
			var values = IsLineField( iObjectID ) ? CurrentLine : _values;
			value = null;
			values?.TryGetValue( iObjectID, out value );
		}

		public string bcGetStr( int iObjectID )
		{
			bcGetValue( iObjectID, out object value );
			return Convert.ToString( value, System.Globalization.CultureInfo.InvariantCulture ) ?? string.Empty;
		}

		public int bcSetValueFromStr( int iObjectID, string bstrValue )
		{
			return SetValue( _set, iObjectID, bstrValue );
		}

		public void bcSetInt( int iObjectID, int iValue )
		{
			_set[ iObjectID ] = iValue;
		}

		public void bcInitData()
		{
			_set.Clear();
		}

		public int bcUpdateStr( int iObjectID, string bstrValue )
		{
			var values = IsLineField( iObjectID ) ? CurrentLine : _values;
			if ( values == null )
				return Error( NO_RECORD, IsLineField( iObjectID ) ? "No current order line." : "No current record." );

			return SetValue( values, iObjectID, bstrValue );
		}

		private int SetValue( Dictionary<int, object> values, int field, string text )
		{
			try
			{
				values[ field ] = GlobalServerComponentClass.ConvertValue( field, text );
				return OK;
			}
			catch ( Exception e ) when ( e is FormatException || e is OverflowException )
			{
				return Error( INVALID_VALUE, string.Format( "Invalid value '{0}' for field {1}.", text, field ) );
			}
		}

		#endregion

		#region moves

		public void bcSetOrderStr( string bstrOrder )
		{
			_order = Enum.TryParse( _fields, bstrOrder, true, out object field ) ? (int?)Convert.ToInt32( field ) : null;
		}

		public int bcFetchFirst( int fEdit )
		{
			_view = View();
			return Go( 0 );
		}

		public int bcFetchLast( int fEdit )
		{
			_view = View();
			return Go( _view.Count - 1 );
		}

		public int bcFetchNext( int fEdit )
		{
			_view = _view ?? View();
			return Go( _position + 1 );
		}

		public int bcFetchPrevious( int fEdit )
		{
			_view = _view ?? View();
			return Go( _position - 1 );
		}

		public int bcFetchEqualEx( ref object varrObjectIDs, int fEdit )
		{
			_filter = ( (int[])varrObjectIDs ).ToDictionary( id => id, id => _set.TryGetValue( id, out object value ) ? value : null );
			return bcFetchFirst( fEdit );
		}

		public int bcFetchEqual()
		{
			object ids = new[] { _key };
			return bcFetchEqualEx( ref ids, 0 );
		}

		private List<Record> View()
		{
			var records = _table.Where( r => _filter.All( f => Equals( r.Fields.GetValueOrDefault( f.Key ), f.Value ) ) );
			return ( _order == null ? records : records.OrderBy( r => r.Fields.GetValueOrDefault( _order.Value ) ) ).ToList();
		}

		private int Go( int position )
		{
			if ( position < 0 || position >= _view.Count )
				return NOT_FOUND;

			_position = position;
			Load( _view[ position ] );
			return OK;
		}

		private void Load( Record record )
		{
			_current = record;
			_values = new Dictionary<int, object>( record.Fields );
			_lines = record.Lines.Select( l => new Dictionary<int, object>( l ) ).ToList();
			_line = -1;
		}

		#endregion

		#region records

		public int bcAddNew()
		{
			Load( Add( new Record { Fields = new Dictionary<int, object>( _set ) } ) );
			return OK;
		}

		public int bcNewRecord()
		{
			if ( _set.GetValueOrDefault( _key ) == null && GlobalServerComponentClass.FieldType( _key ) == typeof( int ) )
				_set[ _key ] = NextKey();

			return bcAddNew();
		}

		public int bcSetInitialValues()
		{
			if ( _values != null )
			{
				var key = _values.GetValueOrDefault( _key );
				_values.Clear();
				_values[ _key ] = key;
			}

			return OK;
		}

		public int bcEdit()
		{
			return _current == null ? Error( NO_RECORD, "No current record." ) : OK;
		}

		public int bcSaveRecord()
		{
			if ( _current == null )
				return Error( NO_RECORD, "No current record." );

			_current.Fields = new Dictionary<int, object>( _values );
			_current.Lines = _lines.Where( l => l != null ).Select( l => new Dictionary<int, object>( l ) ).ToList();
			_current.Stored = true;
			_server.Save();
			return OK;
		}

		public int bcUpdate() { return bcSaveRecord(); }

		public int bcCancelRecord()
		{
			if ( _current != null && !_current.Stored )
				_table.Remove( _current );
			else if ( _current != null )
				Load( _current );

			return OK;
		}

		private Record Add( Record record )
		{
			_table.Add( record );
			return record;
		}

		private int NextKey()
		{
			return _table.Select( r => r.Fields.GetValueOrDefault( _key ) ).OfType<int>().DefaultIfEmpty( 0 ).Max() + 1;
		}

		#endregion

		#region orders

		public int bcInitNewOrder( string orderNo )
		{
			object key = string.IsNullOrEmpty( orderNo ) ? NextKey() : GlobalServerComponentClass.ConvertValue( _key, orderNo );
			Load( Add( new Record { Fields = { [ _key ] = key } } ) );
			return OK;
		}

		public int bcFetchExistingOrder( string bstrOrderNo )
		{
			var key = GlobalServerComponentClass.ConvertValue( _key, bstrOrderNo );
			var order = _table.FirstOrDefault( r => r.Stored && Equals( r.Fields.GetValueOrDefault( _key ), key ) );
			if ( order == null )
				return Error( NOT_FOUND, "Order not found." );

			Load( order );
			return OK;
		}

		public int bcGetNoOfLines() { return _lines?.Count ?? 0; }

		public int bcChangeLine( int iLineNo )
		{
			if ( _lines == null )
				return Error( NO_RECORD, "No current order." );

			while ( _lines.Count <= iLineNo )
				_lines.Add( new Dictionary<int, object>() );

			_lines[ iLineNo ] = _lines[ iLineNo ] ?? new Dictionary<int, object>();
			_line = iLineNo;
			return OK;
		}

		public int bcDeleteLine( int iLineNo )
		{
			if ( _lines == null || iLineNo < 0 || iLineNo >= _lines.Count )
				return Error( NOT_FOUND, "No such order line." );

			_lines[ iLineNo ] = null;
			return OK;
		}

		public int bcGetNoOfInsertedLines() { return 0; }

		public int bcUpdateSums( bool add, int iObjectId )
		{
			return Enum.IsDefined( _fields, iObjectId ) ? 1 : 0;
		}

		public int bcSaveAndFinish() { return bcSaveRecord(); }

		public int bcCancelAndFinish() { return bcCancelRecord(); }

		private bool IsLineField( int field )
		{
			return _lineFields != null && Enum.IsDefined( _lineFields, field );
		}

		private Dictionary<int, object> CurrentLine
		{
			get { return _line >= 0 ? _lines[ _line ] : null; }
		}

		#endregion

		#region fifo

		public int bcGetFirstFifoRecord( int warehouseNo, string articleNo )
		{
			var lot = _table.FirstOrDefault( r => Equals( r.Fields.GetValueOrDefault( (int)Fifo_Properties.FIF_WareHouseNo ), warehouseNo )
				&& Equals( r.Fields.GetValueOrDefault( (int)Fifo_Properties.FIF_ArticleNo ), articleNo )
				&& Convert.ToInt32( r.Fields.GetValueOrDefault( (int)Fifo_Properties.FIF_UnitInStock ) ) > Convert.ToInt32( r.Fields.GetValueOrDefault( (int)Fifo_Properties.FIF_QtyReserved ) ) );

			if ( lot == null )
				return Error( NOT_FOUND, "No lot in stock." );

			Load( lot );
			return OK;
		}

		#endregion

		private int Error( int id, string message )
		{
			_messageId = id;
			_message = message;
			return id;
		}
	}
}
