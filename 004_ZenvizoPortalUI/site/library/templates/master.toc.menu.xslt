<?xml version="1.0" encoding="utf-8"?>
<!-- The navigation menu: each section of the menu group under its name. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:include href="master.toc.link.xslt" />
  <xsl:param name="menuRoot" />
  <xsl:param name="applicationPath" />
  <xsl:template match="/">
    <div class="menu">
      <xsl:for-each select="toc/pageGroup[@guid = $menuRoot]/section">
        <h3><xsl:value-of select="@name" /></h3>
        <ul>
          <xsl:apply-templates select="page" mode="link">
            <xsl:with-param name="applicationPath" select="$applicationPath" />
          </xsl:apply-templates>
        </ul>
      </xsl:for-each>
    </div>
  </xsl:template>
</xsl:stylesheet>
