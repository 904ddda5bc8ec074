// STAND-IN for Visma Global's business-component server (rg_srv.exe), which is not on these machines.
// bcLogon opens the data, kept in the one XML file that DataConnection names; each component works on
// the table of records of its component, shared by the server's components.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace RG_SRVLib
{
	public class GlobalServerComponentClass
	{
		private static readonly Dictionary<GLOBAL_Components, Type[]> _enums = new Dictionary<GLOBAL_Components, Type[]>
		{
			[ GLOBAL_Components.BC_Article ] = new[] { typeof( Article_Properties ) },
			[ GLOBAL_Components.BC_Customer ] = new[] { typeof( Customer_Properties ) },
			[ GLOBAL_Components.BC_SalesOrder ] = new[] { typeof( CustomerOrder_Properties ), typeof( CustomerOrderLine_Properties ) },
			[ GLOBAL_Components.BC_PurchaseOrder ] = new[] { typeof( PurchaseOrder_Properties ), typeof( PurchaseOrderLine_Properties ) },
			[ GLOBAL_Components.BC_Fifo ] = new[] { typeof( Fifo_Properties ) },
		};

		private readonly Dictionary<GLOBAL_Components, List<Record>> _tables = new Dictionary<GLOBAL_Components, List<Record>>();
		private string _file;
		private string _logonError;
		private int _lastError;

		public BusinessComponents bcBusinessComponent
		{
			get { return new BusinessComponents( this ); }
		}

		public int bcLogon( string dataConnection, string login, string password, string bapi )
		{
			if ( string.IsNullOrEmpty( dataConnection ) )
			{
				_logonError = "No DataConnection: it names the file of the data.";
				return 1;
			}

			_file = dataConnection;
			foreach ( var component in _enums.Keys )
				_tables[ component ] = new List<Record>();

			if ( File.Exists( _file ) )
			{
				foreach ( var element in XDocument.Load( _file ).Root.Elements( "Record" ) )
				{
					var component = (GLOBAL_Components)(int)element.Attribute( "Component" );
					_tables[ component ].Add( new Record
					{
						Stored = true,
						Fields = ReadFields( element ),
						Lines = element.Elements( "Line" ).Select( ReadFields ).ToList(),
					} );
				}
			}

			return 0;
		}

		public void bcGetLogonError( out int rc, out int errType, out string resourceString )
		{
			rc = _logonError == null ? 0 : 1;
			errType = 0;
			resourceString = _logonError;
		}

		public int bcGetLastError()
		{
			return _lastError;
		}

		internal object CreateComponent( int id )
		{
			var component = (GLOBAL_Components)id;
			if ( !_tables.ContainsKey( component ) )
			{
				_lastError = 1;
				return null;
			}

			var enums = _enums[ component ];
			return new BusinessComponent( this, _tables[ component ], enums[ 0 ], enums.Length > 1 ? enums[ 1 ] : null );
		}

		internal void Save()
		{
			var records = _tables.SelectMany( t => t.Value.Where( r => r.Stored ).Select( r => new XElement( "Record",
				new XAttribute( "Component", (int)t.Key ),
				WriteFields( r.Fields ),
				r.Lines.Select( l => new XElement( "Line", WriteFields( l ) ) ) ) ) );

			new XDocument( new XElement( "GlobalData", records ) ).Save( _file );
		}

		private static IEnumerable<XElement> WriteFields( Dictionary<int, object> fields )
		{
			return fields.Where( f => f.Value != null )
				.Select( f => new XElement( "Field", new XAttribute( "Id", f.Key ), Convert.ToString( f.Value, CultureInfo.InvariantCulture ) ) );
		}

		private static Dictionary<int, object> ReadFields( XElement element )
		{
			return element.Elements( "Field" ).ToDictionary( f => (int)f.Attribute( "Id" ), f => ConvertValue( (int)f.Attribute( "Id" ), f.Value ) );
		}

		/// <summary>
		/// Converts text to the field's type; throws FormatException where it doesn't convert
		/// </summary>
		internal static object ConvertValue( int field, string value )
		{
			if ( string.IsNullOrEmpty( value ) )
				return null;

			return Convert.ChangeType( value, FieldType( field ), CultureInfo.InvariantCulture );
		}

		internal static Type FieldType( int field )
		{
			var fields = _enums.Values.SelectMany( e => e ).FirstOrDefault( e => Enum.IsDefined( e, field ) );
			var attribute = fields?.GetField( Enum.GetName( fields, field ) ).GetCustomAttributes( typeof( FieldTypeAttribute ), false ).Cast<FieldTypeAttribute>().FirstOrDefault();
			return attribute == null ? typeof( string ) : attribute.Type;
		}
	}

	public class BusinessComponents
	{
		private readonly GlobalServerComponentClass _server;

		internal BusinessComponents( GlobalServerComponentClass server )
		{
			_server = server;
		}

		public object this[ int id ]
		{
			get { return _server.CreateComponent( id ); }
		}
	}

	internal class Record
	{
		public bool Stored;
		public Dictionary<int, object> Fields = new Dictionary<int, object>();
		public List<Dictionary<int, object>> Lines = new List<Dictionary<int, object>>();
	}
}
