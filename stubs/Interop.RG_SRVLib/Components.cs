// STAND-IN for the interop assembly of Visma Global's business-component server (rg_srv.exe):
// the components and field enums that ErpLink uses. The first field of a component's enum is its key;
// a field without FieldType, or a custom field (customID), holds text.
using System;

namespace RG_SRVLib
{
	public enum GLOBAL_Components
	{
		BC_Article = 1,
		BC_Customer = 2,
		BC_SalesOrder = 3,
		BC_PurchaseOrder = 4,
		BC_Fifo = 5,
	}

	[AttributeUsage( AttributeTargets.Field )]
	public class FieldTypeAttribute : Attribute
	{
		public Type Type { get; }

		public FieldTypeAttribute( Type type )
		{
			Type = type;
		}
	}

	public enum Article_Properties
	{
		ART_ArticleNo = 1001,
		ART_Name = 1002,
		[FieldType( typeof( double ) )] ART_Price = 1003,
	}

	public enum Customer_Properties
	{
		[FieldType( typeof( int ) )] CUS_CustomerNo = 2001,
		CUS_Name = 2002,
		CUS_Email = 2003,
	}

	public enum CustomerOrder_Properties
	{
		[FieldType( typeof( int ) )] COR_OrderNo = 3001,
		[FieldType( typeof( int ) )] COR_CustomerNo = 3002,
		COR_YourReference = 3003,
		[FieldType( typeof( double ) )] COR_TotalAmount = 3004,
	}

	public enum CustomerOrderLine_Properties
	{
		COL_ArticleNo = 3501,
		[FieldType( typeof( int ) )] COL_Quantity = 3502,
		[FieldType( typeof( double ) )] COL_Price = 3503,
		[FieldType( typeof( int ) )] COL_LotEntryNo = 3504,
	}

	public enum PurchaseOrder_Properties
	{
		[FieldType( typeof( int ) )] POR_OrderNo = 4001,
		[FieldType( typeof( int ) )] POR_SupplierNo = 4002,
		POR_YourReference = 4003,
	}

	public enum PurchaseOrderLine_Properties
	{
		POL_ArticleNo = 4501,
		[FieldType( typeof( int ) )] POL_Quantity = 4502,
		[FieldType( typeof( double ) )] POL_Price = 4503,
	}

	public enum Fifo_Properties
	{
		[FieldType( typeof( int ) )] FIF_LotEntryNo = 5001,
		[FieldType( typeof( int ) )] FIF_WareHouseNo = 5002,
		FIF_ArticleNo = 5003,
		[FieldType( typeof( int ) )] FIF_UnitInStock = 5004,
		[FieldType( typeof( int ) )] FIF_QtyReserved = 5005,
		[FieldType( typeof( int ) )] FIF_PurchaseQuantity = 5006,
		[FieldType( typeof( double ) )] FIF_PurchasePrice = 5007,
		[FieldType( typeof( double ) )] FIF_ConfirmedPurchasePrice = 5008,
	}
}
