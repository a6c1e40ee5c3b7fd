<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:include href="master.toc.link.xslt" />
  <xsl:param name="menuRoot" />
  <xsl:param name="applicationPath" />
  <xsl:template match="/">
    <ul class="topmenu">
      <xsl:apply-templates select="toc/pageGroup[@guid = $menuRoot]/section/page" mode="link">
        <xsl:with-param name="applicationPath" select="$applicationPath" />
      </xsl:apply-templates>
    </ul>
  </xsl:template>
</xsl:stylesheet>
