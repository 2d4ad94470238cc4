namespace QUT.Gppg
{
  /// <summary>
  /// This interface is implemented by span classes which need to perform
  /// tasks when they are merged together.
  /// </summary>
  public interface IMerge<TSpan>
  {
    /// <summary>
    /// Returns the span that reaches from this one to last.
    /// </summary>
    TSpan Merge(TSpan last);
  }
}
