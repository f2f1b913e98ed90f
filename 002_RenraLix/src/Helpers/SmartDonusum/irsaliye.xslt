<?xml version="1.0" encoding="UTF-8"?>
<!-- Plain view of a UBL-TR despatch advice: header, parties and lines. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
    xmlns:da="urn:oasis:names:specification:ubl:schema:xsd:DespatchAdvice-2"
    xmlns:cac="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2"
    xmlns:cbc="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2">
  <xsl:output method="html" encoding="UTF-8"/>
  <xsl:template match="/da:DespatchAdvice">
    <html>
      <head><meta charset="UTF-8"/><title>İrsaliye <xsl:value-of select="cbc:ID"/></title></head>
      <body style="font-family: DejaVu Sans, sans-serif; font-size: 11px">
        <h2>e-İrsaliye <xsl:value-of select="cbc:ID"/></h2>
        <p>Senaryo: <xsl:value-of select="cbc:ProfileID"/> / Tip: <xsl:value-of select="cbc:DespatchAdviceTypeCode"/><br/>
           Tarih: <xsl:value-of select="cbc:IssueDate"/><br/>ETTN: <xsl:value-of select="cbc:UUID"/></p>
        <p>Gönderen: <xsl:value-of select="cac:DespatchSupplierParty/cac:Party/cac:PartyName/cbc:Name"/>
           (<xsl:value-of select="cac:DespatchSupplierParty/cac:Party/cac:PartyIdentification/cbc:ID"/>)<br/>
           Alıcı: <xsl:value-of select="cac:DeliveryCustomerParty/cac:Party/cac:PartyName/cbc:Name"/>
           (<xsl:value-of select="cac:DeliveryCustomerParty/cac:Party/cac:PartyIdentification/cbc:ID"/>)</p>
        <table border="1" cellspacing="0" cellpadding="3">
          <tr><th>Sıra</th><th>Mal</th><th>Miktar</th></tr>
          <xsl:for-each select="cac:DespatchLine">
            <tr>
              <td><xsl:value-of select="cbc:ID"/></td>
              <td><xsl:value-of select="cac:Item/cbc:Name"/></td>
              <td><xsl:value-of select="cbc:DeliveredQuantity"/><xsl:text> </xsl:text><xsl:value-of select="cbc:DeliveredQuantity/@unitCode"/></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
