namespace GaebXmlData {

  /// <summary>
  /// Importance of error message.
  /// </summary>
  [global::System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  public enum ErrorLevel
  {
    /// <summary>
    /// Ordered by rising severity, so levels can be compared with &lt; and &gt;=.
    /// </summary>
    None = 0,
    Warning = 1,
    Error = 2,
    FatalError = 3
  };

  /// <summary>
  /// Is message addressed to the client or internal?
  /// </summary>
  [global::System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  public enum ErrorAudience { Internal, External, };
}
