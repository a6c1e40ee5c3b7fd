<?xml version="1.0" encoding="utf-8"?>
<!-- A link to the rating service for this page, from the ratingControl settings. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:param name="uri" />
  <xsl:param name="pageParam" />
  <xsl:param name="titleParam" />
  <xsl:param name="toolbarOnlyParam" />
  <xsl:param name="showFeedbackParam" />
  <xsl:param name="page" />
  <xsl:param name="toolbarOnly" />
  <xsl:template match="/">
    <a class="ratingcontrol" href="{$uri}?{$pageParam}={$page}&amp;{$toolbarOnlyParam}={$toolbarOnly}&amp;{$showFeedbackParam}=true">Rate this page</a>
  </xsl:template>
</xsl:stylesheet>
