  /// <summary>
  /// Holds one ZA string, which is null in a default instance.
  /// </summary>
  public struct ValueType
  {
    public string ZA;
  }
