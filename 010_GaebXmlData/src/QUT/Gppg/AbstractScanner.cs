namespace QUT.Gppg {
  /// <summary>
  /// Base class for lexical scanner support.
  /// </summary>
  /// <typeparam name="TValue">The type of the semantic values.</typeparam>
  /// <typeparam name="TSpan">The type of the location information in the input.</typeparam>
  public abstract class AbstractScanner<TValue, TSpan> 
    where TSpan : IMerge<TSpan> {

    /// <summary>
    /// Advance the scanner to the next input token. Returns a member of 
    /// the token-code enumeration.
    /// </summary>
    public abstract int yylex();

    /// <summary>
    /// The value associated with a token.
    /// </summary>
    public TValue yylval;

    /// <summary>
    /// The location within the input associated with a token.
    /// </summary>
    public virtual TSpan yylloc
    {
      get { return default(TSpan); }
      set { }
    }

    /// <summary>
    /// Report a lexical error. Subclasses can change the behaviour by providing a new method.
    /// </summary>
    /// <param name="format">A format string for the error message.</param>
    /// <param name="args">Optional arguments to the format string.</param>
    public virtual void yyerror(string format, params object[] args)
    {}
  }
}
