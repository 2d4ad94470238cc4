namespace WinGAEB.LoadStatistics {
    /// <summary>
    /// Counter werden zur Anzeige der Post Load Analyse verwendet
    /// </summary>
    public enum CounterTypeEnum {
        /// <summary>
        /// Nicht definiertes Element
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Anzahl der Positionen in der Datei
        /// </summary>
        PositionsInFile = 1,

        /// <summary>
        /// Anzahl der Ausschreibungspositionen gesamt
        /// </summary>
        PositionsTotal = 2,

        /// <summary>
        /// Anzahl von Ausschreibungspositionen mit nicht Null Preisen  (EP, GP, KP)
        /// </summary>
        PositionPricesNotNull = 3,

        /// <summary>
        /// Anzahl von Ausschreibungspositionen mit Null Preisen  (EP, GP, KP)
        /// </summary>
        PositionPricesNull = 4,

        /// <summary>
        /// Anzahl von Ausschreibungspositionen ohne Preis
        /// </summary>
        PositionPricesEmpty = 5,

        /// <summary>
        /// Anzahl von Ausschreibungspositionen davon mit Mengenermittlung
        /// </summary>
        PositionsQTBDTotal = 6,

        /// <summary>
        /// Anzahl von Ausschreibungspositionen mit Mengenermittlung nicht Null
        /// </summary>
        PositionsQTBDNotNull = 7,

        /// <summary>
        /// Anzahl von Ausschreibungspositionen mit Mengenermittlung Null
        /// </summary>
        PositionsQTBDNull = 8,

        /// <summary>
        /// Anzahl von Ausschreibungspositionen mit Mengenermittlung keine Menge
        /// </summary>
        PositionsQTBDEmpty = 9,

        /// <summary>
        /// Anzahl von Ausschreibungspositionen ohne Menge
        /// </summary>
        PositionsWithoutQty = 10,

        /// <summary>
        /// Anzahl von Ausschreibungspositionen ohne Mengeneinheit
        /// </summary>
        PositionsWithoutUnit = 11,

        /// <summary>
        /// Anzahl der Ausschreibungspositionen mit einem Anteilpreis 
        /// </summary>
        PositionsBidderComplementTotal = 12,

        /// <summary>
        /// Anzahl der Ausschreibungspositionen mit einem Anteilpreis nicht Null
        /// </summary>
        PositionsBidderComplementNotNull = 13,

        /// <summary>
        /// Anzahl der Ausschreibungspositionen mit einem Anteilpreis der leer ist
        /// </summary>
        PositionsBidderComplementEmpty = 14,

        /// <summary>
        /// Anzahl von Ausschreibungpositionen mit einem Bieterkommenar 
        /// </summary>
        PositionsBidderCommentNotNull = 15,

        /// <summary>
        /// Anzahl von Ausschreibungspositionen mit Mengenermittlung (Bezeichnung: Quantity Determination)
        /// </summary>
        PositionsQtyDetermTotal = 16,

        /// <summary>
        /// Anzahl von Ausschreibungspositionen mit einem Mengenermittlungskommentar (Bezeichnung: Quantity Determination)
        /// </summary>
        PositionsQtyDetermComment = 17,
        
        /// <summary>
        ///  Anzahl der Info Meldungen
        /// </summary>
        InfoMessages = 18,

        /// <summary>
        /// Anzahl der Warnungen
        /// </summary>
        Warnings = 19,

        /// <summary>
        /// Anzahl der Fehler
        /// </summary>
        Errors = 20,

        /// <summary>
        /// The Reduce counters carry no summary, unlike the counters above; their meaning rests on
        /// the code that fills them.
        /// </summary>
        ReducePositionsTotal = 21,

        ReducePositionsGraficRemoved = 22,

        ReducePositionsTableRemoved = 23,

        /// <summary>
        /// Not a counter but the number of members; it must stay one above the highest counter, so
        /// a new counter goes before it and this value is raised, or arrays sized by it will be too
        /// short.
        /// </summary>
        CounterTypeEnumMemberCount = 24
    }
}
