<?xml version="1.0" encoding="utf-8"?>
<!-- The page layout: Body renders what comes before the content section, Footer what follows the
     end tag after it (so the content section is written with an end tag of its own). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/page">
    <body>
      <link rel="stylesheet" href="{visual-identity/CssStyleSheet}" />
      <noscript><section sname="noscript" /></noscript>
      <div class="header">
        <a class="brand" href="{visual-identity/top-uri}">Portal</a>
        <xsl:choose>
          <xsl:when test="@print-mode = 'true'">
            <section sname="printinfos" />
          </xsl:when>
          <xsl:otherwise>
            <section sname="topmenu" />
            <section sname="toolbarmenu" />
            <section sname="quicksearch" />
          </xsl:otherwise>
        </xsl:choose>
      </div>
      <div class="main">
        <xsl:if test="@print-mode = 'false' and navigation-menu/@location = 'left'">
          <div class="navigation"><section sname="navmenu" /></div>
        </xsl:if>
        <div class="content"><section sname="content"><xsl:comment>content</xsl:comment></section></div>
        <xsl:if test="@print-mode = 'false'">
          <xsl:if test="navigation-menu/@location = 'right'">
            <div class="navigation"><section sname="navmenu" /></div>
          </xsl:if>
          <section sname="adpanel" />
          <section sname="ratingcontrol" />
        </xsl:if>
      </div>
      <xsl:if test="@print-mode = 'false'">
        <div class="footer">
          <section sname="footermenu" />
          <section sname="bottomfootermenu" />
        </div>
      </xsl:if>
    </body>
  </xsl:template>
</xsl:stylesheet>
