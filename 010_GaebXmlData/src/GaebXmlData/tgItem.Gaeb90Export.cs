/*
 * Turns one item into a GAEB 90 item-description node under a given group node. It copies the
 * position number, quantity, unit, status flags, the ALN key, unit and total price, price parts,
 * short text, text-complement flags and the standard-service number. Values the fixed-width format
 * cannot hold produce warnings in LoadStatistics, and a replacement value is written instead.
 * Sub-descriptions follow as further children of the same parent. The remaining members support
 * merging: they clear and check a touched flag, assign new ids, mark items as not applicable, add
 * items to a list, and format prices for display.
 */
namespace GaebXmlData
{
using System.Xml.Serialization;
using System.Xml.Schema;
using System;
using System.Collections.Generic;
using FenveLin;
using LoadStatistics = FenveLin.LoadStatistics;
public partial class tgItem : IXml2Tree, ILineImporter, IAddFormulaRow
{

    #region GAEB90 export

    /// <summary>
    /// Builds the node from exportHelper.DP, BidUpDown and WritePriceSplitInItems plus the item's
    /// own fields; problems go to loadStatistics, not to the caller.
    /// </summary>
    public void GetGAEB90Export(GAEB90ExportLVGruppeNode parent, LoadStatistics.LoadStatistics loadStatistics, ExportHelper exportHelper)
    {
        // Any exception is caught below and logged as fatal error E1117. The node is added to the
        // parent before it is filled, so after an exception it stays in the parent half filled.
        try
        {
            GAEB90ExportNormalbeschreibungNode d83 = new GAEB90ExportNormalbeschreibungNode();
            // The node is added first so that sub-description nodes, which are added at the end,
            // come after it among the parent's children.
            parent.AddChild(d83);
            // A stored raw GAEB 90 position number wins; otherwise the XML position number is
            // handed over through a separate property.
            if (_gaeb90RawOz != null)
                d83.OZ = _gaeb90RawOz;
            else
                d83.GaebXmlOz = _oz;
            // A quantity still to be determined writes the fixed value -11111111 as the quantity.
            // For DP 82, 85 or 86, a known Qty is also kept in DefinedQuantity.
            if (this.QtyTBDSpecified == true && this.QtyTBD == tgYes.Yes)
            {
                d83.QuantityTBD = true;
                d83.Quantity = -11111111;
                if ((exportHelper.DP == "82" || exportHelper.DP == "85" || exportHelper.DP == "86") && this.QtySpecified)
                    d83.DefinedQuantity = this.Qty;
            }
            else
            {
                d83.QuantityTBD = false;
                if (this.QtySpecified)
                {
                    // The limit is eight integer and three decimal digits. An out-of-range
                    // quantity such as 123456789 is reported and replaced by 1, so the export goes
                    // on.
                    if (this.Qty > 99999999.999m || this.Qty < (-99999999.999m))
                    {
                        loadStatistics.AddWarning("Stückzahl zu groß");
                        // The position number in the text falls back to _oz when no raw GAEB 90
                        // number is stored.
                        string warning = string.Format("Die Stückzahl der Position{0} von {1} ist zu groß für das GAEB 90 Dateiformat.", ((object)_gaeb90RawOz) ?? (object)_oz, Qty);
                        loadStatistics.AddWarning(warning);

                        var quoteMessageSource = new LoadStatistics.tMessageSource(GetOz(), null);
                        var quoteMessage = new LoadStatistics.tMessage(
                            _sMessageCode: "W2082",
                            _sFileName: "GAEB_DA_XML.Convert",
                            _sClassName: "GaebXmlData.tgItem",
                            _sFunctionName: "GetGAEB90Export()",
                            _sType: "Warning",
                            _sShortText: "Stückzahl zu groß",
                            _sText: warning,
                            _sSource: quoteMessageSource
                            );
                        loadStatistics.MessagesAward.AddWarning(quoteMessage);

                        d83.Quantity = 1m;
                    }
                    else
                        d83.Quantity = this.Qty;
                }
                else
                    d83.Quantity = -11111111;
            }

            // A lump-sum item always gets the unit "psch" instead of its own unit.
            if (this.lumpSumItemFieldSpecified == true && this.lumpSumItemField == tgYesNo.Yes)
                d83.QuantityUnit = "psch";
            else
                d83.QuantityUnit = this._sQtyUnit;

            // Only one of the two flags is set: WithTotal sets BedarfspositionMitGB, and every
            // other Provis value sets BedarfspositionOhneGB.
            if (this.provisFieldSpecified == true)
                if (this.Provis == tgProvis.WithTotal)
                    d83.BedarfspositionMitGB = true;
                else
                    d83.BedarfspositionOhneGB = true;

            if (this.NotApplSpecified == true && this.NotAppl == tgYesNo.Yes)
                d83.PositionEntfaellt = true;

            // Any non-empty sub-description array marks the item as a lead description, even if
            // all entries are null.
            if (subDescrField != null && subDescrField.Length > 0)
            {
                d83.Leitbeschreibung = true;
            }

            // A reference description takes precedence over a referenced item. Otherwise the
            // element name of Item decides: RefRNo gives a repetition description, and any other
            // element gives a reference to an execution description. In both cases Item.RefOZ is
            // copied.
            if (this.refDescrFieldSpecified == true && this.refDescrField == tgItemRefDescr.Ref)
            {
                d83.Bezugsbeschreibung = true;
            }
            else if (this.Item != null)
            {
                if (itemElementNameField == ItemChoiceType.RefRNo)
                {
                    d83.Wiederholungsbeschreibung = true;
                    d83.WiederholungsbeschreibungZu = this.Item.RefOZ;
                }
                else
                {
                    d83.BezugAufAusfuehrungsbeschreibung = true;
                    d83.BezugAufAusfuehrungsbeschreibungNr = this.Item.RefOZ;
                }
            }

            // Both ALN parts must be non-empty. That also keeps Substring(0, 1) below in range.
            if (!string.IsNullOrEmpty(this.ALNGroupNo) && !string.IsNullOrEmpty(this.ALNSerNo))
            {
                string sALNGroupNo = ALNGroupNo;
                // The group number is forced to three characters: it is cut to the first three, or
                // padded on the left with spaces. For example "2" becomes "  2" and "12345"
                // becomes "123".
                if (sALNGroupNo.Length > 3)
                    sALNGroupNo = sALNGroupNo.Substring(0, 3);
                else if (sALNGroupNo.Length < 3)
                    for (int i = sALNGroupNo.Length; i < 3; i++)
                        sALNGroupNo = " " + sALNGroupNo;

                string sALNSerNo = ALNSerNo.Substring(0, 1);

                // Serial number "0" marks the base position, and its character is written as a
                // blank. For example group "12" with serial "0" gives ZZ " 12 ", while serial "1"
                // gives " 121" and marks an alternative position.
                if (ALNSerNo == "0")
                {
                    d83.Grundposition = true;
                    sALNSerNo = " ";
                }
                else
                    d83.Alternativposition = true;

                d83.ZZ = sALNGroupNo + sALNSerNo;
            }

            if (this.UPBkdnSpecified == true && this.UPBkdn == tgYesNo.Yes)
                d83.Epaufgl = true;

            bool isLumpSumItem = (this.lumpSumItemFieldSpecified == true && this.lumpSumItemField == tgYesNo.Yes);
            // Prices are written only for DP 82, 85 or 86, or for DP 83 when BidUpDown is set. For
            // other phases the price fields keep their defaults.
            if (exportHelper.DP == "82" || exportHelper.DP == "85" || exportHelper.DP == "86" || (exportHelper.DP == "83" && exportHelper.BidUpDown))
            {

                // The range check runs before UPSpecified is looked at. The price order is: out of
                // range, then lump sum, then UP, then UP110 for DP 82/85/86, else -11111111.
                if (this.UP > 99999999.99m || this.UP < (-99999999.99m))
                {

                    loadStatistics.AddWarning("Preis zu groß");
                    string warning = string.Format("Der Preis der Position{0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, UP);
                    loadStatistics.AddWarning(warning);

                    var quoteMessageSource = new LoadStatistics.tMessageSource(GetOz(), null);
                    var quoteMessage = new LoadStatistics.tMessage(
                        _sMessageCode: "W2083",
                        _sFileName: "GAEB_DA_XML.Convert",
                        _sClassName: "GaebXmlData.tgItem",
                        _sFunctionName: "GetGAEB90Export()",
                        _sType: "Warning",
                        _sShortText: "Preis zu groß",
                        _sText: warning,
                        _sSource: quoteMessageSource
                        );
                    loadStatistics.MessagesAward.AddWarning(quoteMessage);

                    d83.UnitPrice = -11111111;
                }
                else if (isLumpSumItem)
                {
                    d83.UnitPrice = -11111111;
                }
                else if (this.UPSpecified)
                {
                    d83.UnitPrice = this.UP;
                }
                else if (exportHelper.DP == "82" || exportHelper.DP == "85" || exportHelper.DP == "86")
                {
                    if (this.UP110Specified)
                        d83.UnitPrice = this.UP110;
                    else
                        d83.UnitPrice = -11111111;
                }
                else
                {
                    d83.UnitPrice = -11111111;
                }

                // The total price allows up to ten integer digits. Over the limit, twelve blanks
                // are written in place of a number.
                if (this.IT > 9999999999.99m)
                {

                    loadStatistics.AddWarning("Gesamtpreis zu groß");
                    string warning = string.Format("Der Preis der Position{0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, IT);
                    loadStatistics.AddWarning(warning);

                    var quoteMessageSource = new LoadStatistics.tMessageSource(GetOz(), null);
                    var quoteMessage = new LoadStatistics.tMessage(
                        _sMessageCode: "W2084",
                        _sFileName: "GAEB_DA_XML.Convert",
                        _sClassName: "GaebXmlData.tgItem",
                        _sFunctionName: "GetGAEB90Export()",
                        _sType: "Warning",
                        _sShortText: "Gesamtpreis zu groß",
                        _sText: warning,
                        _sSource: quoteMessageSource
                        );
                    loadStatistics.MessagesAward.AddWarning(quoteMessage);
                    d83.SumPrice = "            ";
                }
                else
                {

                    // The value is scaled to cents and cut off by the cast, not rounded. For
                    // example 1234.567 gives 123456 and is written as "000000123456". Without
                    // ITSpecified the field is twelve blanks.
                    long nITBetrag = (long)(this.IT * 100);
                    d83.SumPrice = this.ITSpecified ? nITBetrag.ToString("D12") : "            ";
                }
            }

            // _nPreisanteile says how many price parts are written, and each check adds one more.
            // For example a value of 3 writes parts 1 to 3 and leaves part 4 untouched.
            if (exportHelper.WritePriceSplitInItems)
            {
                if (_nPreisanteile >= 1)
                {

                    // Each part has a ten-character field. Parts that are too large or negative
                    // are reported with their own code and written as ten blanks.
                    if (this.UPComp1 > 99999999.99m)
                    {

                        loadStatistics.AddWarning("Preisanteil zu groß");
                        string warning = string.Format("Der erste Preisanteil der Position{0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, UPComp1);
                        loadStatistics.AddWarning(warning);

                        var quoteMessageSource = new LoadStatistics.tMessageSource(GetOz(), null);
                        var quoteMessage = new LoadStatistics.tMessage(
                            _sMessageCode: "W2085",
                            _sFileName: "GAEB_DA_XML.Convert",
                            _sClassName: "GaebXmlData.tgItem",
                            _sFunctionName: "GetGAEB90Export()",
                            _sType: "Warning",
                            _sShortText: "Preisanteil zu groß",
                            _sText: warning,
                            _sSource: quoteMessageSource
                            );
                        loadStatistics.MessagesQuote.AddWarning(quoteMessage);
                        d83.PricePart1 = "          ";
                    }
                    else if (this.UPComp1 < 0.0m)
                    {
                        loadStatistics.AddWarning("Preisanteil negativ");
                        string warning = string.Format(
                            "Der erste Preisanteil der Position {0} von {1} ist negativ.[nl]Das GAEB 90 Dateiformat verbietet dies.[nl]Der Preisanteil wird als \"nicht angegeben\" gespeichert.",
                            _gaeb90RawOz,
                            UPComp1);
                        loadStatistics.AddWarning(warning);

                        var quoteMessageSource = new LoadStatistics.tMessageSource(GetOz(), null);
                        var quoteMessage = new LoadStatistics.tMessage(
                            _sMessageCode: "W2086",
                            _sFileName: "GAEB_DA_XML.Convert",
                            _sClassName: "GaebXmlData.tgItem",
                            _sFunctionName: "GetGAEB90Export()",
                            _sType: "Warning",
                            _sShortText: "Preisanteil negativ",
                            _sText: warning,
                            _sSource: quoteMessageSource
                            );
                        loadStatistics.MessagesQuote.AddWarning(quoteMessage);
                        d83.PricePart1 = "          ";
                    }
                    else
                    {
                        // The same cent scaling as the total: 12.345 becomes 1234, written as
                        // "0000001234". An unspecified part is ten blanks.
                        long nVal = (long)(UPComp1 * 100);
                        d83.PricePart1 = this.UPComp1Specified ? nVal.ToString("D10") : "          ";
                    }
                }

                if (_nPreisanteile >= 2)
                {
                    if (this.UPComp2 > 99999999.99m)
                    {

                        loadStatistics.AddWarning("Preisanteil zu groß");
                        string warning = string.Format("Der zweite Preisanteil der Position{0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, UPComp2);
                        loadStatistics.AddWarning(warning);

                        var quoteMessageSource = new LoadStatistics.tMessageSource(GetOz(), null);
                        var quoteMessage = new LoadStatistics.tMessage(
                            _sMessageCode: "W2087",
                            _sFileName: "GAEB_DA_XML.Convert",
                            _sClassName: "GaebXmlData.tgItem",
                            _sFunctionName: "GetGAEB90Export()",
                            _sType: "Warning",
                            _sShortText: "Preisanteil zu groß",
                            _sText: warning,
                            _sSource: quoteMessageSource
                            );
                        loadStatistics.MessagesQuote.AddWarning(quoteMessage);
                        d83.PricePart2 = "          ";
                    }
                    else if (this.UPComp2 < 0.0m)
                    {
                        loadStatistics.AddWarning("Preisanteil negativ");
                        string warning = string.Format(
                            "Der zweite Preisanteil der Position {0} von {1} ist negativ.[nl]Das GAEB 90 Dateiformat verbietet dies.[nl]Der Preisanteil wird als \"nicht angegeben\" gespeichert.",
                            _gaeb90RawOz,
                            this.UPComp2);
                        loadStatistics.AddWarning(warning);

                        var quoteMessageSource = new LoadStatistics.tMessageSource(GetOz(), null);
                        var quoteMessage = new LoadStatistics.tMessage(
                            _sMessageCode: "W2088",
                            _sFileName: "GAEB_DA_XML.Convert",
                            _sClassName: "GaebXmlData.tgItem",
                            _sFunctionName: "GetGAEB90Export()",
                            _sType: "Warning",
                            _sShortText: "Preisanteil negativ",
                            _sText: warning,
                            _sSource: quoteMessageSource
                            );
                        loadStatistics.MessagesQuote.AddWarning(quoteMessage);
                        d83.PricePart2 = "          ";
                    }
                    else
                    {
                        long nVal = (long)(UPComp2 * 100);
                        d83.PricePart2 = this.UPComp2Specified ? nVal.ToString("D10") : "          ";
                    }
                }

                if (_nPreisanteile >= 3)
                {
                    if (this.UPComp3 > 99999999.99m)
                    {

                        loadStatistics.AddWarning("Preisanteil zu groß");
                        string warning = string.Format("Der dritte Preisanteil der Position{0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, UPComp3);
                        loadStatistics.AddWarning(warning);

                        var quoteMessageSource = new LoadStatistics.tMessageSource(GetOz(), null);
                        var quoteMessage = new LoadStatistics.tMessage(
                            _sMessageCode: "W2089",
                            _sFileName: "GAEB_DA_XML.Convert",
                            _sClassName: "GaebXmlData.tgItem",
                            _sFunctionName: "GetGAEB90Export()",
                            _sType: "Warning",
                            _sShortText: "Preisanteil zu groß",
                            _sText: warning,
                            _sSource: quoteMessageSource
                            );
                        loadStatistics.MessagesQuote.AddWarning(quoteMessage);
                        d83.PricePart3 = "          ";
                    }
                    else if (this.UPComp3 < 0.0m)
                    {
                        loadStatistics.AddWarning("Preisanteil negativ");
                        string warning = string.Format(
                            "Der dritte Preisanteil der Position {0} von {1} ist negativ.[nl]Das GAEB 90 Dateiformat verbietet dies.[nl]Der Preisanteil wird als \"nicht angegeben\" gespeichert.",
                            _gaeb90RawOz,
                            this.UPComp3);
                        loadStatistics.AddWarning(warning);

                        var quoteMessageSource = new LoadStatistics.tMessageSource(GetOz(), null);
                        var quoteMessage = new LoadStatistics.tMessage(
                            _sMessageCode: "W2090",
                            _sFileName: "GAEB_DA_XML.Convert",
                            _sClassName: "GaebXmlData.tgItem",
                            _sFunctionName: "GetGAEB90Export()",
                            _sType: "Warning",
                            _sShortText: "Preisanteil negativ",
                            _sText: warning,
                            _sSource: quoteMessageSource
                            );
                        loadStatistics.MessagesQuote.AddWarning(quoteMessage);
                        d83.PricePart3 = "          ";
                    }
                    else
                    {
                        long nVal = (long)(UPComp3 * 100);
                        d83.PricePart3 = this.UPComp3Specified ? nVal.ToString("D10") : "          ";
                    }
                }

                if (_nPreisanteile >= 4)
                {
                    if (this.UPComp4 > 99999999.99m)
                    {

                        loadStatistics.AddWarning("Preisanteil zu groß");
                        string warning = string.Format("Der vierte Preisanteil der Position{0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, UPComp4);
                        loadStatistics.AddWarning(warning);

                        var quoteMessageSource = new LoadStatistics.tMessageSource(GetOz(), null);
                        var quoteMessage = new LoadStatistics.tMessage(
                            _sMessageCode: "W2091",
                            _sFileName: "GAEB_DA_XML.Convert",
                            _sClassName: "GaebXmlData.tgItem",
                            _sFunctionName: "GetGAEB90Export()",
                            _sType: "Warning",
                            _sShortText: "Preisanteil zu groß",
                            _sText: warning,
                            _sSource: quoteMessageSource
                            );
                        loadStatistics.MessagesQuote.AddWarning(quoteMessage);
                    }
                    else if (this.UPComp4 < 0.0m)
                    {
                        loadStatistics.AddWarning("Preisanteil negativ");
                        string warning = string.Format(
                            "Der vierte Preisanteil der Position {0} von {1} ist negativ.[nl]Das GAEB 90 Dateiformat verbietet dies.[nl]Der Preisanteil wird als \"nicht angegeben\" gespeichert.",
                            _gaeb90RawOz,
                            this.UPComp4);
                        loadStatistics.AddWarning(warning);

                        var quoteMessageSource = new LoadStatistics.tMessageSource(GetOz(), null);
                        var quoteMessage = new LoadStatistics.tMessage(
                            _sMessageCode: "W2092",
                            _sFileName: "GAEB_DA_XML.Convert",
                            _sClassName: "GaebXmlData.tgItem",
                            _sFunctionName: "GetGAEB90Export()",
                            _sType: "Warning",
                            _sShortText: "Preisanteil negativ",
                            _sText: warning,
                            _sSource: quoteMessageSource
                            );
                        loadStatistics.MessagesQuote.AddWarning(quoteMessage);
                        d83.PricePart4 = "          ";
                    }
                    else
                    {
                        long nVal = (long)(UPComp4 * 100);
                        d83.PricePart4 = this.UPComp4Specified ? nVal.ToString("D10") : "          ";
                    }
                }
            }

            // The flag is always assigned, so it is false unless MarkupIt is specified and Yes.
            if (this.MarkupItSpecified == true && this.MarkupIt == tgYesNo.Yes)
                d83.ZuBezuschlagen = true;
            else
                d83.ZuBezuschlagen = false;

            if (Description != null)
            {
                // The short text comes back as lines, and StringListConversion breaks them to 70
                // characters before each line is added to the node in order.
                List<string> shortTextList = Description.ShortTextStrings(loadStatistics, new LoadStatistics.tMessageSource(this._oz, null));
                if (shortTextList != null && shortTextList.Count > 0)
                {
                    //58 Zeichen in D83 für die Kurztextzeilen und 12 Zeichen für die Position + Leerzeichen sind 70 Zeichen
                    List<string> gebrochenList = StringHelper.StringListConversion(shortTextList, 70, loadStatistics);
                    int nLefftIndex = 1;
                    foreach (string sText in gebrochenList)
                    {
                        d83.AddShortTextLine(sText);
                        nLefftIndex++;
                    }
                }
            }
            tgTextComplementKind? eNXTComplKind = null;
            if (Description != null)
            {
                // Description writes its other text into the node. Its return value, possibly
                // null, says which kind of text complement it contains.
                eNXTComplKind = Description.GetD83Export(d83, loadStatistics, new LoadStatistics.tMessageSource(_oz,null));
            }
            if (eNXTComplKind.HasValue)
            {
                // Bidder complements set TB, and every other kind sets TA.
                switch (eNXTComplKind)
                {
                    case tgTextComplementKind.Bidder:
                        d83.TB = true;
                        break;
                    default:
                        d83.TA = true;
                        break;
                }
            }

            // Only a tgStLNo description item carries a standard-service number. With no type
            // given it is exported as StLB, and types other than StLB or StLK set nothing.
            if (Description?.Item != null && Description.Item is tgStLNo)
            {
                tgStLNo item = Description.Item as tgStLNo;
                if (item.TypeSpecified)
                {
                    if (item.Type == tgStLNoType.StLB)
                    {
                        d83.StLB = true;
                        d83.Stlnr = item.Value;
                    }
                    else if (item.Type == tgStLNoType.StLK)
                    {
                        d83.STLK = true;
                        d83.Stlnr = item.Value;
                    }
                }
                else 
                {
                    d83.StLB = true;
                    d83.Stlnr = item.Value;
                }
            }

            // Each non-null sub-description exports itself into the same parent with this item's
            // _oz, so its nodes follow this item's node.
            if (this.subDescrField != null && this.subDescrField.Length > 0)
            {
                for (int i = 0; i < this.subDescrField.Length; i++)
                {
                    if (this.subDescrField[i] != null)
                        this.subDescrField[i].GetD83Export(parent, loadStatistics, _oz);
                }
            }
        }
        catch (Exception e)
        {
            loadStatistics.AddFatalError("Exception", null);
            // The text holds the raw position number and the exception message from
            // StringHelper.Message with argument 3; "[nl]" stands for a line break, as in the
            // other messages.
            string warning = "Fehler beim Speichern der Position\"" + _gaeb90RawOz + "\"[nl]" + StringHelper.Message(e, 3);
            loadStatistics.AddFatalError(warning, null);

            var quoteMessageSource = new LoadStatistics.tMessageSource(GetOz(), null);
            var quoteMessage = new LoadStatistics.tMessage(
                _sMessageCode: "E1117",
                _sFileName: "GAEB_DA_XML.Convert",
                _sClassName: "GaebXmlData.tgItem",
                _sFunctionName: "GetGAEB90Export()",
                _sType: "Error",
                _sShortText: "Exception",
                _sText: warning,
                _sSource: quoteMessageSource
                );
            loadStatistics.MessagesQuote.AddError(quoteMessage);
        }
    }
    #endregion


    private static readonly int[] columnWidths = new int[] { 0, 40, 70 };

    /// <summary>
    /// Replaces idField with a new id from tgGAEB.BuildAwardUniqueNewID, so the item no longer
    /// carries its old id.
    /// </summary>
    public void SetNewId()
    {
        this.idField = tgGAEB.BuildAwardUniqueNewID();
    }

    /// <summary>
    /// Clears HasBeenTouched. UntouchedItemsWarning later acts only on items whose flag is still
    /// false, so this call must come first.
    /// </summary>
    public void MarkItemsAsUntouched()
    {
        this.HasBeenTouched = false;
    }

    /// <summary>
    /// Sets NotAppl and NotApplSpecified together. Without the Specified flag, the export would not
    /// set PositionEntfaellt.
    /// </summary>
    public void MarkItemAsNotAppl()
    {
        this.NotAppl = tgYesNo.Yes;
        this.NotApplSpecified = true;
    }

    /// <summary>
    /// An item still untouched gets a new id and is reported as added to the bill of quantities
    /// (code I3029). Touched items are left as they are.
    /// </summary>
    public void UntouchedItemsWarning(LoadStatistics.LoadStatistics loadStatistics)
    {
        if (this.HasBeenTouched == false)
        {
            SetNewId();
            string sOz = GetOz();
            string warning = string.Format("Position {0} wurde dem LV hinzugefügt.", sOz);
            loadStatistics.AddInfo("Import", warning);
            LoadStatistics.tMessageSource quoteMessageSource = new LoadStatistics.tMessageSource(sOz, null);
            LoadStatistics.tMessage quoteMessage = new LoadStatistics.tMessage(
                _sMessageCode: "I3029",
                _sFileName: "GAEB_DA_XML.Convert",
                _sClassName: "GaebXmlData.tgItemlist",
                _sFunctionName: "MergeOrders(tgItemlist x86)",
                _sType: "Info",
                _sShortText: "Position hinzugefügt",
                _sText: warning,
                _sSource: quoteMessageSource
                );
            loadStatistics.MessagesQuote.AddInfo(quoteMessage);
        }
    }

    /// <summary>
    /// Appends this item to the list's ItemsList and marks it not applicable. Info I3030 reports it
    /// as missing from the change order and deleted.
    /// </summary>
    public void AddToX86(LoadStatistics.LoadStatistics loadStatistics, tgItemlist list)
    {
        list.ItemsList.Add(this);
        this.MarkItemAsNotAppl();
        string warning = string.Format("Position {0} ist im Änderungsauftrag nicht enthalten und wurde als gelöscht markiert.", GetOz());
        loadStatistics.AddInfo("Position entfällt", warning);
        LoadStatistics.tMessageSource quoteMessageSource = new LoadStatistics.tMessageSource(GetOz(), null);
        LoadStatistics.tMessage quoteMessage = new LoadStatistics.tMessage(
            _sMessageCode: "I3030",
            _sFileName: "GAEB_DA_XML.Convert",
            _sClassName: "GaebXmlData.tgItem",
            _sFunctionName: "UntouchedItemsWarning()",
            _sType: "Info",
            _sShortText: "Position entfernt",
            _sText: warning,
            _sSource: quoteMessageSource
            );
        loadStatistics.MessagesQuote.AddInfo(quoteMessage);
    }

    /// <summary>
    /// Parses input as a decimal with the current culture and formats it with UPNumberFormatString.
    /// Text that does not parse, including null, gives "n.a.".
    /// </summary>
    public string PrettyPrint(string input)
    {
        if (decimal.TryParse(input, out decimal price2))
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, UPNumberFormatString, price2);
        else
            return "n.a.";
    }

}

}
