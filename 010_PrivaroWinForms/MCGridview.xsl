<?xml version="1.0" encoding="utf-8"?>
<!-- Turns DataGridviewEx.ExportToXML's output (GridviewElement: Title/item, Header/item, Row/item)
     into an HTML table with the title and the column headers. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes" />
  <xsl:template match="/GridviewElement">
    <html>
      <head>
        <title><xsl:value-of select="Title/item" /></title>
      </head>
      <body>
        <h1><xsl:value-of select="Title/item" /></h1>
        <table border="1">
          <tr>
            <xsl:for-each select="Header/item">
              <th><xsl:value-of select="." /></th>
            </xsl:for-each>
          </tr>
          <xsl:for-each select="Row">
            <tr>
              <xsl:for-each select="item">
                <td><xsl:value-of select="." /></td>
              </xsl:for-each>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
