<?xml version="1.0" encoding="utf-8"?>
<!-- The body that the content manager's GenericTemplate writes: fullModule / section / para.
     Components are copied as they are; the page builder loads them. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:utils="xsl-utils" exclude-result-prefixes="utils">
  <xsl:template match="/content">
    <h1><xsl:value-of select="head/meta[@name = 'title']/@content" /></h1>
    <xsl:apply-templates select="body/fullModule/section" />
  </xsl:template>
  <xsl:template match="section">
    <div class="section"><xsl:apply-templates /></div>
  </xsl:template>
  <xsl:template match="para">
    <p><xsl:value-of select="." /></p>
  </xsl:template>
  <xsl:template match="image">
    <img src="{utils:MediaUri(@src)}" alt="{@alt}" />
  </xsl:template>
  <xsl:template match="component">
    <xsl:copy-of select="." />
  </xsl:template>
</xsl:stylesheet>
