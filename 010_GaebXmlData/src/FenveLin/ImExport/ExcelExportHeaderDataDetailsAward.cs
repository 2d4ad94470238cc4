/*
 * Collects header values of a GAEB award document, mostly as strings plus two integer counts, and
 * renders them as separator-delimited text rows, each tied to an XML path and an element name.
 * Every value has a private path constant and a private name constant beside its public property,
 * and HeaderLines is the only member that reads them. A caller sets the properties it knows, then
 * calls HeaderLines with a separator. The method builds one list per XSHE section and concatenates
 * them, so the row order is fixed by the code, not by which properties were set.
 */
using System;
using System.Collections.Generic;

namespace FenveLin.ImExport
{
   public class ExcelExportHeaderDataDetailsAward
   {
      #region XSHE_GAEBInfo-----
      /// <summary>
      /// Each value is described by two constants: the parent XML path and the element name below
      /// it. Several values share one path, so a row is identified by the pair, not by the path
      /// alone.
      /// </summary>
      private const string GAEBInfoVersionPath = "/GAEB/GAEBInfo";
      private const string GAEBInfoVersionName = "Version";

      /// <summary>
      /// String properties stay null until a caller sets them, and HeaderLines still emits a row
      /// for them.
      /// </summary>
      public string GAEBInfoVersion { get; set; }

      private const string GAEBInfoVersDatePath = "/GAEB/GAEBInfo";
      private const string GAEBInfoVersDateName = "VersDate";

      public string GAEBInfoVersDate { get; set; }

      private const string GAEBInfoDatePath = "/GAEB/GAEBInfo";
      private const string GAEBInfoDateName = "Date";

      public string GAEBInfoDate { get; set; }

      private const string GAEBInfoTimePath = "/GAEB/GAEBInfo";
      private const string GAEBInfoTimeName = "Time";

      public string GAEBInfoTime { get; set; }

      private const string GAEBInfoProgSystemPath = "/GAEB/GAEBInfo";
      private const string GAEBInfoProgSystemName = "ProgSystem";

      public string GAEBInfoProgSystem { get; set; }

      private const string GAEBInfoProgNamePath = "/GAEB/GAEBInfo";
      private const string GAEBInfoProgNameName = "ProgName";

      public string GAEBInfoProgName { get; set; }
      #endregion
      #region XSHE_AwardInfo---
      private const string AwardInfoCurPath = "/GAEB/Award/AwardInfo";
      private const string AwardInfoCurName = "Cur";

      public string AwardInfoCur { get; set; }
      #endregion
      #region XSHE_PrjInfo----
      /// <summary>
      /// The DP value lives under /GAEB/Award, yet HeaderLines places its row in the XSHE_PrjInfo
      /// group, so it is exported between the currency row and the project name row.
      /// </summary>
      private const string AwardDpPath = "/GAEB/Award";
      private const string AwardDpName = "DP";

      public string AwardDp { get; set; }

      private const string PrjInfoNamePrjPath = "/GAEB/PrjInfo";
      private const string PrjInfoNamePrjName = "NamePrj";

      public string PrjInfoNamePrj { get; set; }

      private const string PrjInfoLblPrjPath = "/GAEB/PrjInfo";
      private const string PrjInfoLblPrjName = "LblPrj";

      public string PrjInfoLblPrj { get; set; }
      #endregion
      #region XSHE_Address---
      private const string OWNAddressName1Path = "/GAEB/Award/OWN/Address";
      private const string OWNAddressName1Name = "Name1";

      public string OWNAddressName1 { get; set; }

      private const string OWNAddressStreetPath = "/GAEB/Award/OWN/Address";
      private const string OWNAddressStreetName = "Street";

      public string OWNAddressStreet { get; set; }

      private const string OWNAddressPcodePath = "/GAEB/Award/OWN/Address";
      private const string OWNAddressPcodeName = "PCode";

      public string OWNAddressPcode { get; set; }

      private const string OWNAddressCityPath = "/GAEB/Award/OWN/Address";
      private const string OWNAddressCityName = "City";

      public string OWNAddressCity { get; set; }
      #endregion
      #region XSHE_OWN---
      private const string OWNAwardNoPath = "/GAEB/Award/OWN";
      private const string OWNAwardNoName = "AwardNo";

      public string OWNAwardNo { get; set; }
      #endregion
      #region XSHE_BoQInfo---
      private const string BoQInfoNamePath = "/GAEB/Award/BoQ/BoQInfo";
      private const string BoQInfoNameName = "Name";

      public string BoQInfoName { get; set; }

      private const string BoQInfoLblBoQPath = "/GAEB/Award/BoQ/BoQInfo";
      private const string BoQInfoLblBoQName = "LblBoQ";

      public string BoQInfoLblBoQ { get; set; }

      private const string BoQInfoBoQBkdnPath = "/GAEB/Award/BoQ/BoQInfo";
      private const string BoQInfoBoQBkdnName = "BoQBkdn";

      public string BoQInfoBoQBkdn { get; set; }

      private const string BoQInfoDatePath = "/GAEB/Award/BoQ/BoQInfo";
      private const string BoQInfoDateName = "Date";

      public string BoQInfoDate { get; set; }

      private const string NoUPCompsPath = "/GAEB/Award/BoQ/BoQInfo";
      private const string NoUPCompsName = "NoUPComps";

      public string NoUPComps { get; set; }
      #endregion
      #region XSHE_wingaeb---
      /// <summary>
      /// Both count rows pass this path constant to Row exactly as written, colon included.
      /// </summary>
      private const string ElementsTotalPath = "/GAEB/wingaeb:";
      private const string ElementsTotalName = "ElementsTotal";

      /// <summary>
      /// The two counts are integers, not strings, so they default to 0 when never set and reach
      /// whichever Row overload accepts an int.
      /// </summary>
      public int ElementsTotal { get; set; }

      private const string PositionsTotalPath = "/GAEB/wingaeb:";
      private const string PositionsTotalName = "PositionsTotal";
      public int PositionsTotal { get; set; }
      #endregion

      /// <summary>
      /// Produces 22 rows in a fixed order: six GAEBInfo rows, one AwardInfo, three PrjInfo, four
      /// Address, one OWN, five BoQInfo and two wingaeb. Every Row call gets the same separator. A
      /// new list is built on each call, so changing a property between calls only affects later
      /// output.
      /// </summary>
      public List<string> HeaderLines(char separator)
      {
         // Rows are gathered into one list per section and joined at the end. To move a row to
         // another section, move its Add call; the section order is set only by the AddRange
         // sequence below.
         List<string> sh_XSHE_GAEBInfo = new List<string>();
         // Each row is "KD", path, name and value joined by the given separator; a null value leaves the last
         // field empty.
         sh_XSHE_GAEBInfo.Add(ExcelExportHeaderData.Row(separator, GAEBInfoVersionPath, GAEBInfoVersionName, GAEBInfoVersion));
         sh_XSHE_GAEBInfo.Add(ExcelExportHeaderData.Row(separator, GAEBInfoVersDatePath, GAEBInfoVersDateName, GAEBInfoVersDate));
         sh_XSHE_GAEBInfo.Add(ExcelExportHeaderData.Row(separator, GAEBInfoDatePath, GAEBInfoDateName, GAEBInfoDate));
         sh_XSHE_GAEBInfo.Add(ExcelExportHeaderData.Row(separator, GAEBInfoTimePath, GAEBInfoTimeName, GAEBInfoTime));
         sh_XSHE_GAEBInfo.Add(ExcelExportHeaderData.Row(separator, GAEBInfoProgSystemPath, GAEBInfoProgSystemName, GAEBInfoProgSystem));
         sh_XSHE_GAEBInfo.Add(ExcelExportHeaderData.Row(separator, GAEBInfoProgNamePath, GAEBInfoProgNameName, GAEBInfoProgName));

         List<string> sh_XSHE_AwardInfo = new List<string>();
         sh_XSHE_AwardInfo.Add(ExcelExportHeaderData.Row(separator, AwardInfoCurPath, AwardInfoCurName, AwardInfoCur));

         List<string> sh_XSHE_PrjInfo = new List<string>();
         sh_XSHE_PrjInfo.Add(ExcelExportHeaderData.Row(separator, AwardDpPath, AwardDpName, AwardDp));
         sh_XSHE_PrjInfo.Add(ExcelExportHeaderData.Row(separator, PrjInfoNamePrjPath, PrjInfoNamePrjName, PrjInfoNamePrj));
         sh_XSHE_PrjInfo.Add(ExcelExportHeaderData.Row(separator, PrjInfoLblPrjPath, PrjInfoLblPrjName, PrjInfoLblPrj));

         List<string> sh_XSHE_Address = new List<string>();
         sh_XSHE_Address.Add(ExcelExportHeaderData.Row(separator, OWNAddressName1Path, OWNAddressName1Name, OWNAddressName1));
         sh_XSHE_Address.Add(ExcelExportHeaderData.Row(separator, OWNAddressStreetPath, OWNAddressStreetName, OWNAddressStreet));
         sh_XSHE_Address.Add(ExcelExportHeaderData.Row(separator, OWNAddressPcodePath, OWNAddressPcodeName, OWNAddressPcode));
         sh_XSHE_Address.Add(ExcelExportHeaderData.Row(separator, OWNAddressCityPath, OWNAddressCityName, OWNAddressCity));


         List<string> sh_XSHE_OWN = new List<string>();
         sh_XSHE_OWN.Add(ExcelExportHeaderData.Row(separator, OWNAwardNoPath, OWNAwardNoName, OWNAwardNo));


         List<string> sh_XSHE_BoQInfo = new List<string>();
         sh_XSHE_BoQInfo.Add(ExcelExportHeaderData.Row(separator, BoQInfoNamePath, BoQInfoNameName, BoQInfoName));
         sh_XSHE_BoQInfo.Add(ExcelExportHeaderData.Row(separator, BoQInfoLblBoQPath, BoQInfoLblBoQName, BoQInfoLblBoQ));
         sh_XSHE_BoQInfo.Add(ExcelExportHeaderData.Row(separator, BoQInfoBoQBkdnPath, BoQInfoBoQBkdnName, BoQInfoBoQBkdn));
         sh_XSHE_BoQInfo.Add(ExcelExportHeaderData.Row(separator, BoQInfoDatePath, BoQInfoDateName, BoQInfoDate));
         sh_XSHE_BoQInfo.Add(ExcelExportHeaderData.Row(separator, NoUPCompsPath, NoUPCompsName, NoUPComps));

         List<string> sh_XSHE_wingaeb = new List<string>();
         // ElementsTotal and PositionsTotal are passed as int, unlike every other value, which is
         // a string.
         sh_XSHE_wingaeb.Add(ExcelExportHeaderData.Row(separator, ElementsTotalPath, ElementsTotalName, ElementsTotal));
         sh_XSHE_wingaeb.Add(ExcelExportHeaderData.Row(separator, PositionsTotalPath, PositionsTotalName, PositionsTotal));


         // The AddRange order is the output order: GAEBInfo, AwardInfo, PrjInfo, Address, OWN,
         // BoQInfo, then wingaeb. The first row is therefore the version row and the last is
         // PositionsTotal.
         List<string> Lines = new List<string>();
         Lines.AddRange(sh_XSHE_GAEBInfo);
         Lines.AddRange(sh_XSHE_AwardInfo);
         Lines.AddRange(sh_XSHE_PrjInfo);
         Lines.AddRange(sh_XSHE_Address);
         Lines.AddRange(sh_XSHE_OWN);
         Lines.AddRange(sh_XSHE_BoQInfo);
         Lines.AddRange(sh_XSHE_wingaeb);

         return Lines;
      }
   }
}
