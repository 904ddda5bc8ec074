<?xml version="1.0" encoding="utf-8"?>
<!-- Turns a web shop order into a components document, reading Visma Global and the back end through urn:visma -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:visma="urn:visma" exclude-result-prefixes="visma">
  <xsl:output method="xml" indent="yes" />

  <xsl:template match="/order">
    <xsl:variable name="order" select="." />
    <xsl:variable name="customerNo" select="visma:GetValue('BC_Customer', 'Customer_Properties.CUS_CustomerNo', concat('Customer_Properties.CUS_Email=', customer/email), 'FetchFirst')" />
    <components>
      <bc_customer enum="Customer_Properties" uniqueKey="CUS_Email" ifExists="Update" billingContact="{customer/@contact}">
        <xsl:if test="$customerNo = ''">
          <CUS_CustomerNo><xsl:value-of select="visma:GetUnusedCustomerNumber(1, 99999)" /></CUS_CustomerNo>
        </xsl:if>
        <CUS_Email><xsl:value-of select="customer/email" /></CUS_Email>
        <CUS_Name><xsl:value-of select="customer/name" /></CUS_Name>
        <Get>
          <CUS_CustomerNo variable="CustomerNo" />
        </Get>
      </bc_customer>

      <bc_salesorder enum="CustomerOrder_Properties" primaryKey="COR_OrderNo" uniqueKey="COR_YourReference" ifExists="Update">
        <COR_YourReference>WEB-<xsl:value-of select="@id" /></COR_YourReference>
        <COR_CustomerNo variable="CustomerNo" />
        <xsl:for-each select="line">
          <xsl:variable name="line" select="." />
          <xsl:choose>
            <xsl:when test="visma:InStock(1, concat(@article, ':', @quantity))">
              <!-- one line a FIFO lot, oldest first -->
              <xsl:for-each select="visma:GetFifoData(1, @article, @quantity)/FifoData/*">
                <AddLine />
                <COL_ArticleNo enum="CustomerOrderLine_Properties"><xsl:value-of select="$line/@article" /></COL_ArticleNo>
                <COL_Quantity enum="CustomerOrderLine_Properties"><xsl:value-of select="Quantity" /></COL_Quantity>
                <COL_Price enum="CustomerOrderLine_Properties"><xsl:value-of select="$line/@price" /></COL_Price>
                <xsl:if test="EntryNo">
                  <COL_LotEntryNo enum="CustomerOrderLine_Properties"><xsl:value-of select="EntryNo" /></COL_LotEntryNo>
                </xsl:if>
              </xsl:for-each>
            </xsl:when>
            <xsl:otherwise>
              <AddLine />
              <COL_ArticleNo enum="CustomerOrderLine_Properties"><xsl:value-of select="@article" /></COL_ArticleNo>
              <COL_Quantity enum="CustomerOrderLine_Properties"><xsl:value-of select="@quantity" /></COL_Quantity>
              <COL_Price enum="CustomerOrderLine_Properties"><xsl:value-of select="@price" /></COL_Price>
            </xsl:otherwise>
          </xsl:choose>
        </xsl:for-each>
        <UpdateSums field="COR_TotalAmount" add="true" />
      </bc_salesorder>

      <xsl:if test="visma:IsPurchaseProcessingEnabled()">
        <!-- each line bought from its cheapest vendor -->
        <xsl:for-each select="visma:GetMinCostVendorData(@orderId)/OrderLines/OrderLine">
          <xsl:variable name="id" select="@id" />
          <bc_purchaseorder enum="PurchaseOrder_Properties" primaryKey="POR_OrderNo" uniqueKey="POR_YourReference" ifExists="Update">
            <POR_YourReference>WEB-<xsl:value-of select="concat($order/@id, '-', $id)" /></POR_YourReference>
            <POR_SupplierNo><xsl:value-of select="VendorId" /></POR_SupplierNo>
            <AddLine />
            <POL_ArticleNo enum="PurchaseOrderLine_Properties"><xsl:value-of select="$order/line[@id = $id]/@article" /></POL_ArticleNo>
            <POL_Quantity enum="PurchaseOrderLine_Properties"><xsl:value-of select="$order/line[@id = $id]/@quantity" /></POL_Quantity>
            <POL_Price enum="PurchaseOrderLine_Properties"><xsl:value-of select="Cost" /></POL_Price>
          </bc_purchaseorder>
        </xsl:for-each>
      </xsl:if>
    </components>
  </xsl:template>
</xsl:stylesheet>
