  /// <summary>
  /// Fixed-width record layouts, written as pairs of enum constants. Each field has a _First offset
  /// and a _Length in characters, so it covers First to First + Length - 1. ZA_First is 0, so the
  /// offsets are 0-based. Values must be cast to int before they are used in string calls such as
  /// Substring. Many enums hold equal values, for example several lengths of 1, which C# allows;
  /// Enum.ToString or GetName may then return any of the names that share a value, and a cast back
  /// to the enum cannot tell them apart.
  /// </summary>
  public enum DetailLocations00
  {
    /// <summary>
    /// Offsets 2 to 9 belong to no field. From DP at 10 the fields run back to back, each First
    /// being the previous First plus Length (13 + 15 = 28 for DVNRAG), up to LOSKZ at 73.
    /// </summary>
    DP_First = 10,
    DP_Length = 2,
    KURZLANG_First = 12,
    KURZLANG_Length = 1,
    VERGAG_First = 13,
    VERGAG_Length = 15,
    DVNRAG_First = 28,
    DVNRAG_Length = 8,
    BIETERAG_First = 36,
    BIETERAG_Length = 3,
    VERGAN_First = 39,
    VERGAN_Length = 15,
    DVNRAN_First = 54,
    DVNRAN_Length = 8,
    OZMASKE_First = 62,
    OZMASKE_Length = 9,
    VERSDTA_First = 71,
    VERSDTA_Length = 2,
    LOSKZ_First = 73,
    LOSKZ_Length = 1,
  };

  public enum DetailLocations01
  {
    /// <summary>
    /// LVBEZ covers 2 to 41 and the fields after it follow without gaps. KZLOHN ends at 72, so
    /// offset 73 belongs to no field in this layout.
    /// </summary>
    LVBEZ_First = 2,
    LVBEZ_Length = 40,
    LVDATUM_First = 42,
    LVDATUM_Length = 8,
    DATANG_First = 50,
    DATANG_Length = 8,
    DATUHR_First = 58,
    DATUHR_Length = 5,
    DATZUS_First = 63,
    DATZUS_Length = 8,
    KZPREIS_First = 71,
    KZPREIS_Length = 1,
    KZLOHN_First = 72,
    KZLOHN_Length = 1,
  };

  public enum DetailLocations02
  {
    /// <summary>
    /// DetailLocations02, 03 and 04 share one layout: a single 60-character field from 2 to 61.
    /// </summary>
    PROBEZ_First = 2,
    PROBEZ_Length = 60,
  }

  public enum DetailLocations03
  {
    AGBEZ_First = 2,
    AGBEZ_Length = 60,
  }

  public enum DetailLocations04
  {
    ANBEZ_First = 2,
    ANBEZ_Length = 60,
  }

  public enum DetailLocations06
  {
    /// <summary>
    /// ANZEP is one character at 2. Five 14-character fields follow from 3 and end at 72, since 3 +
    /// 5 * 14 = 73.
    /// </summary>
    ANZEP_First = 2,
    ANZEP_Length = 1,
    BEZEITAN_First = 3,
    BEZEITAN_Length = 14,
    BEZEPANl_First = 17,
    BEZEPANl_Length = 14,
    BEZEPAN2_First = 31,
    BEZEPAN2_Length = 14,
    BEZEPAN3_First = 45,
    BEZEPAN3_Length = 14,
    BEZEPAN4_First = 59,
    BEZEPAN4_Length = 14,
  }

  public enum DetailLocations07
  {
    KOSTENNR_First = 2,
    KOSTENNR_Length = 9,
    LOKALIT_First = 11,
    LOKALIT_Length = 20,
    LOKALNR_First = 31,
    LOKALNR_Length = 12,
    DATUM_First = 43,
    DATUM_Length = 8,
    LBKE_First = 51,
    LBKE_Length = 3,
  }

  public enum DetailLocations08
  {
    WAEKU_First = 2,
    WAEKU_Length = 6,
    WAEBEZ_First = 8,
    WAEBEZ_Length = 50,
  }

  public enum DetailLocations10
  {
    LOSNR_First = 2,
    LOSNR_Length = 2,
    LOSBEZ_First = 4,
    LOSBEZ_Length = 40,
  }

  public enum DetailLocations11
  {
    /// <summary>
    /// OZ, 9 characters from 2 to 10, sits at the same place here as in DetailLocations21, 22, 23,
    /// 32 and DA11.
    /// </summary>
    OZ_First = 2,
    OZ_Length = 9,
    LVGRART_First = 11,
    LVGRART_Length = 1,
    ZZV_First = 12,
    ZZV_Length = 4,
    KENNWORT_First = 16,
    KENNWORT_Length = 14,
  }

  public enum DetailLocations12
  {
    LVGRBEZ_First = 2,
    LVGRBEZ_Length = 40,
  }

  public enum DetailLocations20
  {
    /// <summary>
    /// TA, TB and TEXTSYST are one character each at 2, 3 and 4, and STLNR takes 5 to 21.
    /// DetailLocations42 repeats this layout exactly. DetailLocations21 places the same four fields
    /// at 41 to 60, and DetailLocations24 places them at 20 to 39.
    /// </summary>
    TA_First = 2,
    TA_Length = 1,
    TB_First = 3,
    TB_Length = 1,
    TEXTSYST_First = 4,
    TEXTSYST_Length = 1,
    STLNR_First = 5,
    STLNR_Length = 17,
  }

  public enum DetailLocations21
  {
    OZ_First = 2,
    OZ_Length = 9,
    POSART1_First = 11,
    POSART1_Length = 1,
    POSART2_First = 12,
    POSART2_Length = 1,
    POSTYP_First = 13,
    POSTYP_Length = 1,
    ZZ_First = 14,
    ZZ_Length = 4,
    EPAUFGL_First = 18,
    EPAUFGL_Length = 1,
    ZUSCHLAG_First = 19,
    ZUSCHLAG_Length = 1,
    WIEVOR_First = 20,
    WIEVOR_Length = 1,
    KZFRMENG_First = 21,
    KZFRMENG_Length = 1,
    MENGEMIN_First = 22,
    MENGEMIN_Length = 1,
    MENGE_First = 23,
    MENGE_Length = 11,
    EINHEIT_First = 34,
    EINHEIT_Length = 4,
    NACHTRKZ_First = 38,
    NACHTRKZ_Length = 3,
    TA_First = 41,
    TA_Length = 1,
    TB_First = 42,
    TB_Length = 1,
    TEXTSYST_First = 43,
    TEXTSYST_Length = 1,
    STLNR_First = 44,
    STLNR_Length = 17,
    POSSTAT_First = 61,
    POSSTAT_Length = 1,
    KZBELO_First = 62,
    KZBELO_Length = 1,
  }

  public enum DetailLocations22
  {
    OZ_First = 2,
    OZ_Length = 9,
    VEPMIN_First = 11,
    VEPMIN_Length = 1,
    VEP_First = 12,
    VEP_Length = 10,
    VEPZPF_First = 22,
    VEPZPF_Length = 1,
    VGBMIN_First = 23,
    VGBMIN_Length = 1,
    VGB_First = 24,
    VGB_Length = 12,
    VFREMEMI_First = 36,
    VFREMEMI_Length = 1,
    VFREIEME_First = 37,
    VFREIEME_Length = 11,
  }

  public enum DetailLocations23
  {
    OZ_First = 2,
    OZ_Length = 9,
    /// <summary>
    /// Up to and including FREIMEN, this layout matches DetailLocations22 offset for offset. The
    /// AUFABFAK and ZUSCH fields after it run from 48 to 73.
    /// </summary>
    EPMIN_First = 11,
    EPMIN_Length = 1,
    EP_First = 12,
    EP_Length = 10,
    EPZPF_First = 22,
    EPZPF_Length = 1,
    GBMIN_First = 23,
    GBMIN_Length = 1,
    GB_First = 24,
    GB_Length = 12,
    FREMEMIN_First = 36,
    FREMEMIN_Length = 1,
    FREIMEN_First = 37,
    FREIMEN_Length = 11,
    AUFABFAK_First = 48,
    AUFABFAK_Length = 7,
    ZUSCHPRM_First = 55,
    ZUSCHPRM_Length = 1,
    ZUSCHPR_First = 56,
    ZUSCHPR_Length = 5,
    ZUSCHSUM_First = 61,
    ZUSCHSUM_Length = 1,
    ZUSCHSU_First = 62,
    ZUSCHSU_Length = 12,
  }

  public enum DetailLocations24
  {
    UB_First = 2,
    UB_Length = 2,
    MENGEMIN_First = 4,
    MENGEMIN_Length = 1,
    UBMENGE_First = 5,
    UBMENGE_Length = 11,
    EINHEIT_First = 16,
    EINHEIT_Length = 4,
    TA_First = 20,
    TA_Length = 1,
    TB_First = 21,
    TB_Length = 1,
    TEXTSYST_First = 22,
    TEXTSYST_Length = 1,
    STLNR_First = 23,
    STLNR_Length = 17,
    KZFRMENG_First = 40,
    KZFRMENG_Length = 1,
  }

  public enum DetailLocations25
  {
    /// <summary>
    /// KURZTEXT spans 2 to 71 and KNR spans 72 to 73, which fills the record right up to SATZNR at
    /// 74.
    /// </summary>
    KURZTEXT_First = 2,
    KURZTEXT_Length = 70,
    KNR_First = 72,
    KNR_Length = 2,
  }

  public enum DetailLocations26
  {
    KNR_First = 2,
    KNR_Length = 2,
    TEKZ_First = 4,
    TEKZ_Length = 1,
    LANGTEXT_First = 5,
    LANGTEXT_Length = 55,
  }

  public enum DetailLocations27
  {
    /// <summary>
    /// Matches DetailLocations07 up to LOKALIT. MENGEMIN and TEILMENG then add 12 characters at 31,
    /// so LOKALNR, DATUM and LBKE each start 12 later (31 to 43, 43 to 55, 51 to 63).
    /// </summary>
    KOSTENNR_First = 2,
    KOSTENNR_Length = 9,
    LOKALIT_First = 11,
    LOKALIT_Length = 20,
    MENGEMIN_First = 31,
    MENGEMIN_Length = 1,
    TEILMENG_First = 32,
    TEILMENG_Length = 11,
    LOKALNR_First = 43,
    LOKALNR_Length = 12,
    DATUM_First = 55,
    DATUM_Length = 8,
    LBKE_First = 63,
    LBKE_Length = 3,
  }

  public enum DetailLocations28
  {
    KURZAN_First = 2,
    KURZAN_Length = 55,
    OZ_First = 57,
    OZ_Length = 9,
    AUSNR_First = 66,
    AUSNR_Length = 4,
  }

  public enum DetailLocations30
  {
    /// <summary>
    /// ZEITANS and the four EPANTEL fields are 10 characters each, back to back from 2 to 51.
    /// </summary>
    ZEITANS_First = 2,
    ZEITANS_Length = 10,
    EPANTEL1_First = 12,
    EPANTEL1_Length = 10,
    EPANTEL2_First = 22,
    EPANTEL2_Length = 10,
    EPANTEL3_First = 32,
    EPANTEL3_Length = 10,
    EPANTEL4_First = 42,
    EPANTEL4_Length = 10,
  }

  public enum DetailLocations32
  {
    OZ_First = 2,
    OZ_Length = 9,
    SUMMIN_First = 11,
    SUMMIN_Length = 1,
    SUMME_First = 12,
    SUMME_Length = 12,
    /// <summary>
    /// AUFABFAK is 7 characters here, as in DetailLocations23, 33 and 99, but its start differs in
    /// each (24, 48, 16 and 14).
    /// </summary>
    AUFABFAK_First = 24,
    AUFABFAK_Length = 7,
    AUFABDMM_First = 31,
    AUFABDMM_Length = 1,
    AUFABDM_First = 32,
    AUFABDM_Length = 12,
  }

  public enum DetailLocations33
  {
    LOSNR_First = 2,
    LOSNR_Length = 2,
    LOSUMME_First = 4,
    LOSUMME_Length = 12,
    AUFABFAK_First = 16,
    AUFABFAK_Length = 7,
    UST_First = 23,
    UST_Length = 4,
    ANGLOS_First = 27,
    ANGLOS_Length = 12,
    AUFABDMM_First = 39,
    AUFABDMM_Length = 1,
    AUFABDM_First = 40,
    AUFABDM_Length = 12,
  }

  public enum DetailLocations41
  {
    AUSNR_First = 2,
    AUSNR_Length = 4,
    AUSBEZ_First = 6,
    AUSBEZ_Length = 55,
  }

  public enum DetailLocations42
  {
    TA_First = 2,
    TA_Length = 1,
    TB_First = 3,
    TB_Length = 1,
    TEXTSYST_First = 4,
    TEXTSYST_Length = 1,
    STLNR_First = 5,
    STLNR_Length = 17,
  }

  public enum DetailLocations79
  {
    /// <summary>
    /// STLPAR takes 2 to 11 and STLWERT takes 12 to 73.
    /// </summary>
    STLPAR_First = 2,
    STLPAR_Length = 10,
    STLWERT_First = 12,
    STLWERT_Length = 62,
  }

  public enum DetailLocations99
  {
    /// <summary>
    /// The fields run without gaps from 2 through ZAFRIST, which ends at 68.
    /// </summary>
    LVSUMME_First = 2,
    LVSUMME_Length = 12,
    AUFABFAK_First = 14,
    AUFABFAK_Length = 7,
    UST_First = 21,
    UST_Length = 4,
    ANGEBOTS_First = 25,
    ANGEBOTS_Length = 12,
    AUFABDMM_First = 37,
    AUFABDMM_Length = 1,
    AUFABDM_First = 38,
    AUFABDM_Length = 12,
    PAUSCHMI_First = 50,
    PAUSCHMI_Length = 1,
    PAUSCH_First = 51,
    PAUSCH_Length = 12,
    SKONTO_First = 63,
    SKONTO_Length = 4,
    ZAFRIST_First = 67,
    ZAFRIST_Length = 2,
  }

  public enum DetailLocationsAll
  {
    /// <summary>
    /// ZA takes offsets 0 and 1, which is why the other layouts start at 2 or later. SATZNR takes
    /// 74 to 79, the last six places of an 80-character record.
    /// </summary>
    ZA_First = 0,
    ZA_Length = 2,
    SATZNR_First = 74,
    SATZNR_Length = 6,
  }

  public enum DetailLocationsDA11
  {
    OZ_First = 2,
    OZ_Length = 9,
    V_First = 11,
    V_Length = 1,
    KZ_First = 12,
    KZ_Length = 1,
    /// <summary>
    /// ERL and Text both start at 13. Text runs to 67, so it overlaps ERL, VZ, ANZ, FN and FORMEL
    /// and gives a second reading of the same columns.
    /// </summary>
    ERL_First = 13,
    ERL_Length = 9,
    Text_First = 13,
    Text_Length = 55,
    VZ_First = 22,
    VZ_Length = 1,
    ANZ_First = 23,
    ANZ_Length = 6,
    FN_First = 29,
    FN_Length = 2,
    /// <summary>
    /// FORMEL covers 31 to 68, and the Rechenansatz fields split those same 38 columns. They are a
    /// 9-character value and an operator, then four pairs of a 6-character value and a 1-character
    /// operator (9 + 1 + 4 * 7 = 38).
    /// </summary>
    FORMEL_First = 31,
    FORMEL_Length = 38,
    RechenansatzWert1_First = 31,
    RechenansatzWert1_Length = 9,
    RechenansatzOperator1_First = 40,
    RechenansatzOperator1_Length = 1,
    RechenansatzWert2_First = 41,
    RechenansatzWert2_Length = 6,
    RechenansatzOperator2_First = 47,
    RechenansatzOperator2_Length = 1,
    RechenansatzWert3_First = 48,
    RechenansatzWert3_Length = 6,
    RechenansatzOperator3_First = 54,
    RechenansatzOperator3_Length = 1,
    RechenansatzWert4_First = 55,
    RechenansatzWert4_Length = 6,
    RechenansatzOperator4_First = 61,
    RechenansatzOperator4_Length = 1,
    RechenansatzWert5_First = 62,
    RechenansatzWert5_Length = 6,
    RechenansatzOperator5_First = 68,
    RechenansatzOperator5_Length = 1,
    /// <summary>
    /// ADRESSE runs to 74 and ZBV from 75 to 79, which are columns that DetailLocationsAll gives to
    /// SATZNR.
    /// </summary>
    ADRESSE_First = 69,
    ADRESSE_Length = 6,
    ZBV_First = 75,
    ZBV_Length = 5,
  }

  public enum DetailLocationsT1
  {
    /// <summary>
    /// TEXT takes 72 characters, from 2 to 73.
    /// </summary>
    TEXT_First = 2,
    TEXT_Length = 72,
  }
