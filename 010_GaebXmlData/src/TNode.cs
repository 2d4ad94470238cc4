  /// <summary>
  /// node types corresponding to ZA type
  /// </summary>
  public enum TNode {
    /// <summary>
    /// unbekannt is 0, the value of any unset TNode field. The other members count on from 1 to 22,
    /// so inserting a member shifts every later value.
    /// </summary>
    unbekannt = 0,
    Ausfuehrungsbeschreibung,
    BeginnLV,
    EndeLV,
    Hinweistext,
    LeitUndUnterbeschreibung,
    LeitUndUnterbeschreibungAusfuehr,
    LeitUndUnterbeschreibungWiederh,
    Lohnaenderung,
    Los,
    Losgruppe,
    LVGruppe,
    Normalbeschreibung,
    NormalbeschreibungWiederh,
    Root,
    STLBBauSchluessel,
    TeilmengeAusZA27,
    Unterknoten,
    VertraglRegel,
    VertraglRegelPage,
    VertraglRegelNachspann,
    VertraglRegelNachspannPage,
    Zeile,
  }
