<?xml version="1.0" encoding="utf-8"?>
<!-- Default view of an exported client trace file: one table row per trace packet, marks and exceptions in between. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>

  <xsl:template match="/root">
    <html>
      <head>
        <title><xsl:value-of select="@name"/></title>
      </head>
      <body>
        <h1><xsl:value-of select="@name"/></h1>
        <xsl:apply-templates select="tracegroup"/>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="tracegroup">
    <h2><xsl:value-of select="@name"/></h2>
    <xsl:apply-templates select="tracegroup|tracePacket|exception"/>
  </xsl:template>

  <xsl:template match="tracePacket">
    <table border="1" cellpadding="2">
      <tr><th>Business object</th><td><xsl:value-of select="businessObject"/></td></tr>
      <tr><th>Method</th><td><xsl:value-of select="methodName"/></td></tr>
      <tr><th>Application server</th><td><xsl:value-of select="appServerUri"/></td></tr>
      <tr><th>Return type</th><td><xsl:value-of select="returnType"/></td></tr>
      <tr><th>Local time</th><td><xsl:value-of select="localTime"/></td></tr>
      <tr><th>Thread</th><td><xsl:value-of select="threadID"/></td></tr>
      <tr><th>Correlation id</th><td><xsl:value-of select="correlationId"/></td></tr>
      <tr>
        <th>Execution time</th>
        <td>
          <xsl:value-of select="executionTime"/>
          <xsl:for-each select="executionTime/@*">
            <xsl:text> </xsl:text><xsl:value-of select="name()"/>=<xsl:value-of select="."/>
          </xsl:for-each>
        </td>
      </tr>
      <tr><th>Retries</th><td><xsl:value-of select="retries"/></td></tr>
      <xsl:for-each select="parameters/parameter|returnValues/parameter|returnParameter">
        <tr>
          <th><xsl:value-of select="@name"/> (<xsl:value-of select="@type"/>)</th>
          <td><pre><xsl:value-of select="."/></pre></td>
        </tr>
      </xsl:for-each>
      <xsl:if test="serverTrace">
        <tr><th>Server trace</th><td><pre><xsl:value-of select="serverTrace"/></pre></td></tr>
      </xsl:if>
    </table>
    <br/>
  </xsl:template>

  <xsl:template match="exception">
    <pre><xsl:value-of select="."/></pre>
  </xsl:template>
</xsl:stylesheet>
