<?xml version="1.0" encoding="utf-8"?>
<!--
  Data set definitions for the web client, from the document DatasetsRefDoc builds:
  DatasetDoc/Dataset (FullName, DataSetName) with Tables/Table (Name, PK, Columns/Column) and
  Relations/Relation. For each data set:
      window.<DataSetName>=<FullName>=function(){ ...tables and relations... };
      <DataSetName>.prototype = new DataSet();
      window.<Table>Table=function(){ ...columns and key... };
      <Table>Table.prototype=new DataTable();
  Lines end in CR LF. With $customDataSet = 'True' each data set is wrapped in
  "//Custom dataset start:<FullName>" and "//Custom dataset end:<FullName>" lines.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:param name="customDataSet" select="'False'"/>
  <xsl:variable name="nl" select="'&#13;&#10;'"/>

  <xsl:template match="/">
    <xsl:apply-templates select="DatasetDoc/Dataset"/>
  </xsl:template>

  <xsl:template match="Dataset">
    <xsl:if test="$customDataSet = 'True'">
      <xsl:value-of select="concat($nl, '//Custom dataset start:', @FullName)"/>
    </xsl:if>
    <xsl:value-of select="concat($nl, 'window.', @DataSetName, '=', @FullName, '=function(){', $nl)"/>
    <xsl:value-of select="concat('    DataSet.call(this,&quot;', @DataSetName, '&quot;);', $nl)"/>
    <xsl:for-each select="Tables/Table">
      <xsl:value-of select="concat('    this.Tables.Add(new ', @Name, 'Table());', $nl)"/>
    </xsl:for-each>
    <xsl:for-each select="Relations/Relation">
      <xsl:value-of select="concat('    this.Relations.Add(&quot;', @ParentTable, '&quot;,&quot;', @ChildTable, '&quot;,', @ParentColumns, ',', @ChildColumns, ');', $nl)"/>
    </xsl:for-each>
    <xsl:value-of select="concat('};', $nl)"/>
    <xsl:value-of select="concat(@DataSetName, '.prototype = new DataSet();')"/>
    <xsl:apply-templates select="Tables/Table"/>
    <xsl:if test="$customDataSet = 'True'">
      <xsl:value-of select="concat($nl, '//Custom dataset end:', @FullName)"/>
    </xsl:if>
  </xsl:template>

  <xsl:template match="Table">
    <xsl:value-of select="concat($nl, 'window.', @Name, 'Table=function(){', $nl)"/>
    <xsl:value-of select="concat('    DataTable.call(this,&quot;', @Name, '&quot;);', $nl)"/>
    <xsl:for-each select="Columns/Column">
      <xsl:value-of select="concat('    this.Columns.Add(&quot;', @ColumnName, '&quot;,&quot;', @DataType, '&quot;,&quot;', @Caption, '&quot;);', $nl)"/>
    </xsl:for-each>
    <xsl:if test="@PK">
      <xsl:value-of select="concat('    this.PrimaryKey=[', @PK, '];', $nl)"/>
    </xsl:if>
    <xsl:if test="@Value">
      <xsl:value-of select="concat('    this.AddRows(', @Value, ');', $nl)"/>
    </xsl:if>
    <xsl:value-of select="concat('};', $nl)"/>
    <xsl:value-of select="concat(@Name, 'Table.prototype=new DataTable();')"/>
  </xsl:template>
</xsl:stylesheet>
