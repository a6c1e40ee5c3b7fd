<?xml version="1.0" encoding="utf-8"?>
<!-- A page of the table of contents as a link; included by every menu. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="page" mode="link">
    <xsl:param name="applicationPath" />
    <li>
      <xsl:choose>
        <xsl:when test="@external-uri"><a href="{@external-uri}"><xsl:value-of select="@name" /></a></xsl:when>
        <xsl:otherwise><a href="{$applicationPath}{@uri}"><xsl:value-of select="@name" /></a></xsl:otherwise>
      </xsl:choose>
    </li>
  </xsl:template>
</xsl:stylesheet>
