using Stride.Core.Mathematics;

namespace Cyritor.Engine.Helper
{
  public static class ColorHelper
  {
    private static readonly Dictionary<string, float> s_hexLookup;

    /// <summary>
    /// Maps each two-digit uppercase hex pair to its channel value, for example "80" to 128/255,
    /// about 0.502.
    /// </summary>
    static ColorHelper()
    {
      s_hexLookup = [];
      for (int i = 0; i < 256; i++)
      {
        s_hexLookup[i.ToString("X2")] = i / 255f;
      }
    }

    /// <summary>
    /// Parse HTML color + alpha values (in RRGGBB or RRGGBBAA format, optionally prefixed with '#') to a <see cref="Color4"/> structure.
    /// </summary>
    /// <param name="color">The corresponding color.</param>
    /// <returns>A success value if the RGBA values could be parsed successfully.</returns>
    public static bool TryParse(string html, out Color4 color)
    {
      color = default;

      if (string.IsNullOrEmpty(html)) return false;

      // Upper-casing lets lowercase input match the uppercase lookup keys.
      html = html.ToUpperInvariant();
      if (html[0] == '#') html = html.Substring(1);
      if (html.Length != 6 && html.Length != 8) return false;

      string rHex = html.Substring(0, 2);
      string gHex = html.Substring(2, 2);
      string bHex = html.Substring(4, 2);
      // Six-digit input is treated as fully opaque.
      string aHex = html.Length == 8 ? html.Substring(6, 2) : "FF";

      // Any pair that is not valid hex is missing from the table and fails the whole parse,
      // leaving color as default.
      if (!s_hexLookup.ContainsKey(rHex) || !s_hexLookup.ContainsKey(gHex) || !s_hexLookup.ContainsKey(bHex) || !s_hexLookup.ContainsKey(aHex)) return false;

      color.R = s_hexLookup[rHex];
      color.G = s_hexLookup[gHex];
      color.B = s_hexLookup[bHex];
      color.A = s_hexLookup[aHex];
      return true;
    }
  }
}
