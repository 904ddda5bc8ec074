/*
 * A typed DataSet of order lines and vendors, joined by a relation from vendor Id to order line
 * VendorId so each line can reach its vendor row.
 */
using System;
using System.Data;

namespace Selletec.ErpLink.Contracts.Data
{
	/// <summary>
	/// Order lines with their vendors, as the back end hands them
	/// </summary>
	public class OrderData : DataSet
	{
		public OrderLineDataTable OrderLine { get; } = new OrderLineDataTable();

		public VendorDataTable Vendor { get; } = new VendorDataTable();

		public OrderData()
		{
			DataSetName = "OrderData";
			Tables.Add( OrderLine );
			Tables.Add( Vendor );
			// By default the relation also adds a foreign-key constraint, so a line's VendorId
			// must match an existing vendor Id or be null, and vendors must be added before their
			// lines.
			Relations.Add( "OrderLineVendor", Vendor.Columns[ "Id" ], OrderLine.Columns[ "VendorId" ] );
		}

		public class OrderLineDataTable : TypedTableBase<OrderLineRow>
		{
			public OrderLineDataTable()
			{
				TableName = "OrderLine";
				Columns.Add( "OrderLineId", typeof( int ) );
				Columns.Add( "Cost", typeof( decimal ) );
				Columns.Add( "VendorId", typeof( int ) );
			}

			protected override Type GetRowType() { return typeof( OrderLineRow ); }

			/// <summary>
			/// These overrides make NewRow and loading create OrderLineRow objects, which the typed
			/// properties below rely on.
			/// </summary>
			protected override DataRow NewRowFromBuilder( DataRowBuilder builder ) { return new OrderLineRow( builder ); }
		}

		public class VendorDataTable : TypedTableBase<VendorRow>
		{
			public VendorDataTable()
			{
				TableName = "Vendor";
				Columns.Add( "Id", typeof( int ) );
				Columns.Add( "Code", typeof( string ) );
				// Id as primary key keeps vendor ids unique and lets rows be looked up with
				// Rows.Find.
				PrimaryKey = new[] { Columns[ "Id" ] };
			}

			protected override Type GetRowType() { return typeof( VendorRow ); }

			protected override DataRow NewRowFromBuilder( DataRowBuilder builder ) { return new VendorRow( builder ); }
		}

		public class OrderLineRow : DataRow
		{
			internal OrderLineRow( DataRowBuilder builder ) : base( builder ) { }

			/// <summary>
			/// These casts throw on DBNull, so the columns must hold values before they are read.
			/// </summary>
			public int OrderLineId { get { return (int)this[ "OrderLineId" ]; } }

			public decimal Cost { get { return (decimal)this[ "Cost" ]; } }

			/// <summary>
			/// GetParentRow returns null when VendorId is null; check IsVendorIdNull first.
			/// </summary>
			public VendorRow VendorRow { get { return (VendorRow)GetParentRow( "OrderLineVendor" ); } }

			public bool IsVendorIdNull() { return IsNull( "VendorId" ); }
		}

		public class VendorRow : DataRow
		{
			internal VendorRow( DataRowBuilder builder ) : base( builder ) { }

			public int Id { get { return (int)this[ "Id" ]; } }

			/// <summary>
			/// Reading Code throws on DBNull; check IsCodeNull first.
			/// </summary>
			public string Code { get { return (string)this[ "Code" ]; } }

			public bool IsCodeNull() { return IsNull( "Code" ); }
		}
	}
}
