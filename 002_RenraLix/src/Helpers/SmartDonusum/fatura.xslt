<?xml version="1.0" encoding="UTF-8"?>
<!-- Plain view of a UBL-TR invoice: header, parties, lines and totals. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
    xmlns:inv="urn:oasis:names:specification:ubl:schema:xsd:Invoice-2"
    xmlns:cac="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2"
    xmlns:cbc="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2">
  <xsl:output method="html" encoding="UTF-8"/>
  <xsl:template match="/inv:Invoice">
    <html>
      <head><meta charset="UTF-8"/><title>Fatura <xsl:value-of select="cbc:ID"/></title></head>
      <body style="font-family: DejaVu Sans, sans-serif; font-size: 11px">
        <h2>Fatura <xsl:value-of select="cbc:ID"/></h2>
        <p>Senaryo: <xsl:value-of select="cbc:ProfileID"/> / Tip: <xsl:value-of select="cbc:InvoiceTypeCode"/><br/>
           Tarih: <xsl:value-of select="cbc:IssueDate"/><br/>ETTN: <xsl:value-of select="cbc:UUID"/></p>
        <p>Satıcı: <xsl:value-of select="cac:AccountingSupplierParty/cac:Party/cac:PartyName/cbc:Name"/>
           (<xsl:value-of select="cac:AccountingSupplierParty/cac:Party/cac:PartyIdentification/cbc:ID"/>)<br/>
           Alıcı: <xsl:value-of select="cac:AccountingCustomerParty/cac:Party/cac:PartyName/cbc:Name"/>
           (<xsl:value-of select="cac:AccountingCustomerParty/cac:Party/cac:PartyIdentification/cbc:ID"/>)</p>
        <table border="1" cellspacing="0" cellpadding="3">
          <tr><th>Sıra</th><th>Mal / Hizmet</th><th>Miktar</th><th>Birim Fiyat</th><th>KDV</th><th>Tutar</th></tr>
          <xsl:for-each select="cac:InvoiceLine">
            <tr>
              <td><xsl:value-of select="cbc:ID"/></td>
              <td><xsl:value-of select="cac:Item/cbc:Name"/></td>
              <td><xsl:value-of select="cbc:InvoicedQuantity"/></td>
              <td><xsl:value-of select="cac:Price/cbc:PriceAmount"/></td>
              <td><xsl:value-of select="cac:TaxTotal/cbc:TaxAmount"/></td>
              <td><xsl:value-of select="cbc:LineExtensionAmount"/></td>
            </tr>
          </xsl:for-each>
        </table>
        <p>Mal Hizmet Toplamı: <xsl:value-of select="cac:LegalMonetaryTotal/cbc:LineExtensionAmount"/><br/>
           Hesaplanan KDV: <xsl:value-of select="cac:TaxTotal/cbc:TaxAmount"/><br/>
           Ödenecek Tutar: <xsl:value-of select="cac:LegalMonetaryTotal/cbc:PayableAmount"/>
           <xsl:text> </xsl:text><xsl:value-of select="cbc:DocumentCurrencyCode"/></p>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
