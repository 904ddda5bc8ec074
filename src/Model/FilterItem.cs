/*
 * One equality condition: an enum field and the non-empty string it must match. FieldId gives the
 * enum member's integer value, which is what component calls take.
 */
using System;

namespace Selletec.ErpLink.VismaGlobal
{
	public class FilterItem
	{
		private readonly Enum _field;
		private readonly string _value;

		public Enum Field
		{
			get { return _field; }
		}

		public int FieldId
		{
			get { return Convert.ToInt32( _field ); }
		}

		public string Value
		{
			get { return _value; }
		}

		public FilterItem( Enum field, string value )
		{
			if ( field == null )
				throw new ArgumentNullException( "field" );

			// An empty value is rejected, so a parsed condition like "X.Y=" with nothing after the
			// sign fails here.
			if ( string.IsNullOrEmpty( value ) )
				throw new ArgumentNullException( "value" );

			_field = field;
			_value = value;
		}

		public static FilterItem Parse( string enumName, string field, string value )
		{
			if ( string.IsNullOrEmpty( enumName ) )
				throw new ArgumentException( "is null or empty", "enumName" );

			if ( string.IsNullOrEmpty( field ) )
				throw new ArgumentException( "is null or empty", "field" );

			// enumName names the enum type, and field names a member within it.
			return new FilterItem( ComponentHelper.ParseFieldEnum( enumName, field ), value );
		}
	}
}
