<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the load statistics protocol (GaebLoadStatistics XML) into an HTML page: file information and messages. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>

  <xsl:template match="/GaebLoadStatistics">
    <html>
      <head>
        <meta charset="utf-8"/>
        <title>GAEB Prüfprotokoll</title>
      </head>
      <body>
        <h1>GAEB Prüfprotokoll</h1>
        <p><xsl:value-of select="GaebLoadStatisticsInfo/ProgName"/>, <xsl:value-of select="GaebLoadStatisticsInfo/Date"/>&#160;<xsl:value-of select="GaebLoadStatisticsInfo/Time"/></p>
        <xsl:apply-templates select="GaebData/FileInformationAward | GaebData/FileInformationQuote"/>
        <xsl:apply-templates select="Messages/MessagesAward | Messages/MessagesQuote"/>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="FileInformationAward | FileInformationQuote">
    <h2>Datei <xsl:value-of select="FileName"/></h2>
    <table>
      <xsl:for-each select="*[not(self::FileName)]">
        <tr><td><xsl:value-of select="local-name()"/></td><td><xsl:value-of select="."/></td></tr>
      </xsl:for-each>
    </table>
  </xsl:template>

  <xsl:template match="MessagesAward | MessagesQuote">
    <h2>Meldungen</h2>
    <table border="1">
      <tr><th>Art</th><th>Nr.</th><th>OZ</th><th>Zeile</th><th>Meldung</th><th>Beschreibung</th></tr>
      <xsl:apply-templates select="Errors/Message | Warnings/Message | Information/Message"/>
    </table>
  </xsl:template>

  <xsl:template match="Message">
    <tr>
      <td>
        <xsl:choose>
          <xsl:when test="Category != ''"><xsl:value-of select="Category"/></xsl:when>
          <xsl:when test="parent::Errors">Fehler</xsl:when>
          <xsl:when test="parent::Warnings">Warnung</xsl:when>
          <xsl:otherwise>Info</xsl:otherwise>
        </xsl:choose>
      </td>
      <td><xsl:value-of select="ErrorNumber"/></td>
      <td><xsl:apply-templates select="MessageOrigin/OZ | MessageOrigin/ID | MessageOrigin/OZ2 | MessageOrigin/ID2"/></td>
      <td><xsl:value-of select="MessageOrigin/LineNo"/></td>
      <td><xsl:value-of select="ShortDescription"/></td>
      <td><xsl:value-of select="LongDescription"/></td>
    </tr>
  </xsl:template>

  <!-- OZ2/ID2 are written with the Plus feature: a link whose text the validation window selects on a click -->
  <xsl:template match="OZ2 | ID2">
    <a href="#"><xsl:value-of select="."/></a>
  </xsl:template>

  <xsl:template match="OZ | ID">
    <xsl:value-of select="."/>
  </xsl:template>
</xsl:stylesheet>
