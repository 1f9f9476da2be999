<?xml version="1.0" encoding="utf-8"?>
<!--
  Toolbar script for one form or control of a form's metadata document.
  Input:  MetadataDocument/Toolbars/Tool elements (Key, Caption, Type, BelongsTo attributes).
  Output: one statement listing the tools that belong to $BelongsTo, e.g.
          this._tools=[{Key:"SaveTool",Caption:"Save",Type:"Button"}];
  Nothing is written when no tool belongs to it.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:param name="BelongsTo"/>

  <xsl:template match="/">
    <xsl:variable name="tools" select="MetadataDocument/Toolbars/Tool[@BelongsTo=$BelongsTo]"/>
    <xsl:if test="$tools">
      <xsl:text>this._tools=[</xsl:text>
      <xsl:for-each select="$tools">
        <xsl:if test="position() &gt; 1">,</xsl:if>
        <xsl:text>{Key:"</xsl:text><xsl:value-of select="@Key"/>
        <xsl:text>",Caption:"</xsl:text><xsl:value-of select="@Caption"/>
        <xsl:text>",Type:"</xsl:text><xsl:value-of select="@Type"/>
        <xsl:text>"}</xsl:text>
      </xsl:for-each>
      <xsl:text>];</xsl:text>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
