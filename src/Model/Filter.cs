/*
 * Holds a list of field/value equality conditions, built directly from items or parsed from text
 * such as "Enum.Field=Value" lines.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Selletec.ErpLink.VismaGlobal
{
	public class Filter
	{
		private readonly List<FilterItem> _items;

		public List<FilterItem> Items
		{
			get { return _items; }
		}

		public Filter()
		{
			_items = new List<FilterItem>();
		}

		public Filter( IEnumerable<FilterItem> items )
			: this()
		{
			if ( items == null )
				throw new ArgumentNullException( "items" );

			_items.AddRange( items );
		}

		/// <summary>
		/// Each line must read "Enum.Field=Value"; whitespace around the value is trimmed, and
		/// Multiline makes ^ and $ match at every line.
		/// </summary>
		private static readonly Regex _conditionRegex = new Regex( @"^(?<Enum>\w+)\.(?<Field>\w+)=\s*(?<Value>.*?)\s*$", RegexOptions.Multiline );

		public static Filter Parse( string str )
		{
			var filter = new Filter();

			if ( string.IsNullOrEmpty( str ) )
				return filter;

			// A double underscore also separates conditions, so
			// "A_Properties.X=1__A_Properties.Y=2" yields two items. Lines that do not match are
			// skipped.
			foreach ( Match match in _conditionRegex.Matches( str.Replace( "__", "\n" ) ) )
			{
				filter._items.Add( FilterItem.Parse( match.Groups[ "Enum" ].Value, match.Groups[ "Field" ].Value, match.Groups[ "Value" ].Value ) );
			}

			return filter;
		}

		public static bool IsNullOrEmpty( Filter filter )
		{
			// A null filter and a filter with no items both count as empty.
			return filter == null || filter.Items.Count == 0;
		}
	}
}
