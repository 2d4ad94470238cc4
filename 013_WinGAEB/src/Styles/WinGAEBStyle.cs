/*
 * Turns the style string of a markup element into WPF values and style setters. The string is read
 * entry by entry as "key:value" pairs split at ";", and lengths pass through Length and
 * TryParseLength, which convert units to WPF units. SideThickness combines a shorthand such as
 * "margin" with its per-side keys. ApplyWinGAEBStyle checks each supported key in turn and adds
 * setters through SetValue, which keeps one setter per property. Calling CreateDefaultStyle before
 * ApplyWinGAEBStyle lets the style string override the defaults; the reverse order would reset
 * margin and wrapping.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using FenveLin;

namespace WinGAEB
{
    /// <summary>
    /// Turns the CSS-like style string of a markup element ("font-weight:bold;margin-top:5;")
    /// into WPF values and style setters for the list view.
    /// </summary>
    public class WinGAEBStyle : WinGAEBStyleBase
    {
        /// <summary>
        /// Created once when the type is first used; Instance hands out this same object.
        /// </summary>
        private static readonly WinGAEBStyle _instance = new WinGAEBStyle();

        public static WinGAEBStyle Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Like GetKeyValuePairFromStyleString, but the value keeps its case (for enum names such
        /// as "Wrap" or "Auto"). The pair is left as it was when the key is missing.
        /// </summary>
        public static bool GetKeyValuePairFromStyleStringEx(string styleString, string key, ref KeyValuePair<string, string> keyValuePair)
        {
            // With no style string nothing is found and the pair keeps its previous value.
            if (styleString == null)
            {
                return false;
            }

            // Each entry is split at ":" and taken only with exactly two parts, so
            // "font-family:a:b" is skipped, as are empty entries from a trailing ";" and entries
            // with a blank value.
            foreach (string part in styleString.Split(';'))
            {
                string[] styleParts = part.Split(':');
                if (styleParts.Length == 2
                    && string.Equals(styleParts[0].Trim(), key, StringComparison.OrdinalIgnoreCase)
                    && !string.IsNullOrWhiteSpace(styleParts[1]))
                {
                    // The key is returned as written in the style string, trimmed, not as passed
                    // in.
                    keyValuePair = new KeyValuePair<string, string>(styleParts[0].Trim(), styleParts[1].Trim());
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Margin from "margin" (all sides) and "margin-left/-top/-right/-bottom".
        /// </summary>
        public static Thickness MarginThickness(string styleString)
        {
            return SideThickness(styleString, "margin");
        }

        /// <summary>
        /// Border width from "border" (all sides) and "border-left/-top/-right/-bottom".
        /// </summary>
        public static Thickness BorderThickness(string styleString)
        {
            return SideThickness(styleString, "border");
        }

        private static Thickness SideThickness(string styleString, string name)
        {
            // The shorthand value, or 0 without one, is the default for every side:
            // "margin:5;margin-top:2" gives left 5, top 2, right 5, bottom 5.
            double all = Length(styleString, name, 0d);
            return new Thickness(Length(styleString, name + "-left", all),
                                 Length(styleString, name + "-top", all),
                                 Length(styleString, name + "-right", all),
                                 Length(styleString, name + "-bottom", all));
        }

        /// <summary>
        /// Reads a length in WPF units (1/96 inch). Plain numbers are taken as they are, "0,5" as
        /// 0.5; of values like "1px solid" only the first word counts.
        /// </summary>
        private static double Length(string styleString, string key, double defaultValue)
        {
            KeyValuePair<string, string> pair;
            double length;
            // A key whose value does not parse also falls back to the default, so
            // "margin-left:auto" takes the shorthand value.
            if (GetKeyValuePairFromStyleString(styleString, key, out pair) && TryParseLength(pair.Value, out length))
            {
                return length;
            }

            return defaultValue;
        }

        private static bool TryParseLength(string value, out double length)
        {
            // Only the first word counts, with a comma read as a decimal point: "0,5mm solid"
            // becomes "0.5mm".
            string text = value.Split(' ')[0].Replace(',', '.');
            double factor = 1d;
            // Units and factors are parallel arrays, and every unit has two letters, which is why
            // two characters are cut off. "12pt" gives 12 × 96/72 = 16 and "1in" gives 96.
            string[] units = { "px", "pt", "pc", "cm", "mm", "in" };
            double[] factors = { 1d, 96d / 72d, 16d, 96d / 2.54, 96d / 25.4, 96d };
            for (int i = 0; i < units.Length; i++)
            {
                if (text.EndsWith(units[i], StringComparison.Ordinal))
                {
                    text = text.Substring(0, text.Length - 2);
                    factor = factors[i];
                    break;
                }
            }

            // The invariant culture makes the dot the decimal separator in any locale. A unit not
            // in the list, such as "em" or "%", stays in the text, so parsing fails; length is
            // then 0 and false is returned.
            bool ok = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out length);
            length *= factor;
            return ok;
        }

        /// <summary>
        /// Base setters of every generated style; fonts are inherited from the list view.
        /// </summary>
        public void CreateDefaultStyle(ref Style style)
        {
            // Only FrameworkElement targets get the zero margin and only TextBlock targets get
            // wrapping; other targets, such as inlines, get no base setter.
            if (typeof(FrameworkElement).IsAssignableFrom(style.TargetType))
            {
                SetValue(style, FrameworkElement.MarginProperty, new Thickness(0));
            }

            if (typeof(TextBlock).IsAssignableFrom(style.TargetType))
            {
                SetValue(style, TextBlock.TextWrappingProperty, TextWrapping.Wrap);
            }
        }

        /// <summary>
        /// Adds the setters for the entries of the style string that fit the style's target type.
        /// Unknown keys and values are left out.
        /// </summary>
        public void ApplyWinGAEBStyle(string styleString, ref Style style)
        {
            // A blank string adds nothing, so the style keeps only what it already had.
            if (string.IsNullOrWhiteSpace(styleString))
            {
                return;
            }

            // These flags decide which properties each key may set, since inlines and framework
            // elements expose different ones.
            Type target = style.TargetType;
            bool isElement = typeof(FrameworkElement).IsAssignableFrom(target);
            bool isInline = typeof(Inline).IsAssignableFrom(target);
            KeyValuePair<string, string> pair;

            if (GetKeyValuePairFromStyleString(styleString, "font-weight", out pair))
            {
                int weight;
                // The comparison is exact. "bold", "bolder" or a number of at least 600 gives
                // Bold, so "700" is bold, while "normal", "lighter" or "500" give Normal.
                bool bold = pair.Value == "bold" || pair.Value == "bolder" || int.TryParse(pair.Value, out weight) && weight >= 600;
                SetValue(style, TextElement.FontWeightProperty, bold ? FontWeights.Bold : FontWeights.Normal);
            }

            if (GetKeyValuePairFromStyleString(styleString, "font-style", out pair))
            {
                // Any value other than "italic" or "oblique" resets the style to Normal.
                SetValue(style, TextElement.FontStyleProperty, pair.Value == "italic" ? FontStyles.Italic : pair.Value == "oblique" ? FontStyles.Oblique : FontStyles.Normal);
            }

            if (GetKeyValuePairFromStyleString(styleString, "font-size", out pair))
            {
                double size;
                // A size is set only when it is a keyword or a positive length; anything else adds
                // no setter.
                if (FontSize(pair.Value, out size))
                {
                    SetValue(style, TextElement.FontSizeProperty, size);
                }
            }

            if (GetKeyValuePairFromStyleString(styleString, "font-family", out pair))
            {
                // Surrounding quotes are removed, so "'Arial'" becomes Arial; quotes inside a list
                // of families are left as they are.
                SetValue(style, TextElement.FontFamilyProperty, new FontFamily(pair.Value.Trim('\'', '"')));
            }

            if (GetKeyValuePairFromStyleString(styleString, "color", out pair))
            {
                // A colour that cannot be read adds no setter.
                Brush brush = ColorBrush(pair.Value);
                if (brush != null)
                {
                    SetValue(style, TextElement.ForegroundProperty, brush);
                }
            }

            if (GetKeyValuePairFromStyleString(styleString, "text-decoration", out pair))
            {
                // Any other value, such as "none", gives an empty collection, which removes
                // decorations; targets that are neither inline nor TextBlock get nothing.
                TextDecorationCollection decorations = pair.Value == "underline" ? TextDecorations.Underline
                    : pair.Value == "line-through" ? TextDecorations.Strikethrough
                    : pair.Value == "overline" ? TextDecorations.OverLine
                    : new TextDecorationCollection();
                if (isInline)
                {
                    SetValue(style, Inline.TextDecorationsProperty, decorations);
                }
                else if (typeof(TextBlock).IsAssignableFrom(target))
                {
                    SetValue(style, TextBlock.TextDecorationsProperty, decorations);
                }
            }

            // "align" and "text-align" both mean the text alignment; on a panel it is inherited
            // by the text blocks inside
            if (isElement && (GetKeyValuePairFromStyleString(styleString, "text-align", out pair) || GetKeyValuePairFromStyleString(styleString, "align", out pair)))
            {
                // "text-align" wins when both are present; any value other than right, center or
                // justify, such as "left" or "start", gives Left.
                SetValue(style, TextBlock.TextAlignmentProperty, pair.Value == "right" ? TextAlignment.Right
                    : pair.Value == "center" ? TextAlignment.Center
                    : pair.Value == "justify" ? TextAlignment.Justify
                    : TextAlignment.Left);
            }

            if (GetKeyValuePairFromStyleString(styleString, "vertical-align", out pair))
            {
                // Inlines take baseline alignment, including sub and super. Framework elements
                // take vertical alignment, where sub, super and unknown values become Stretch.
                if (isInline)
                {
                    SetValue(style, Inline.BaselineAlignmentProperty, pair.Value == "top" ? BaselineAlignment.Top
                        : pair.Value == "middle" ? BaselineAlignment.Center
                        : pair.Value == "bottom" ? BaselineAlignment.Bottom
                        : pair.Value == "sub" ? BaselineAlignment.Subscript
                        : pair.Value == "super" ? BaselineAlignment.Superscript
                        : BaselineAlignment.Baseline);
                }
                else if (isElement)
                {
                    SetValue(style, FrameworkElement.VerticalAlignmentProperty, pair.Value == "top" ? VerticalAlignment.Top
                        : pair.Value == "middle" ? VerticalAlignment.Center
                        : pair.Value == "bottom" ? VerticalAlignment.Bottom
                        : VerticalAlignment.Stretch);
                }
            }

            // The test only looks for "margin" anywhere in the string, and MarginThickness then
            // sets all four sides. "margin-top:5" alone therefore gives (0,5,0,0) and replaces the
            // default margin.
            if (isElement && styleString.IndexOf("margin", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                SetValue(style, FrameworkElement.MarginProperty, MarginThickness(styleString));
            }
        }

        /// <summary>
        /// A later entry replaces the setter of the same property.
        /// </summary>
        private static void SetValue(Style style, DependencyProperty property, object value)
        {
            // The loop runs backwards so that RemoveAt does not shift entries not yet visited.
            // Only Setter items are compared; other setter bases stay.
            for (int i = style.Setters.Count - 1; i >= 0; i--)
            {
                Setter setter = style.Setters[i] as Setter;
                if (setter != null && setter.Property == property)
                {
                    style.Setters.RemoveAt(i);
                }
            }

            style.Setters.Add(new Setter(property, value));
        }

        /// <summary>
        /// Font size keywords scale the default size of the system font like CSS does; lengths
        /// are read with their unit.
        /// </summary>
        private static bool FontSize(string value, out double size)
        {
            // Keywords match exactly and scale the system message font size; with a size of 12,
            // "large" gives 12 × 1.2 = 14.4.
            double medium = SystemFonts.MessageFontSize;
            string[] keywords = { "xx-small", "x-small", "small", "medium", "large", "x-large", "xx-large" };
            double[] factors = { 0.6, 0.75, 0.89, 1.0, 1.2, 1.5, 2.0 };
            int index = Array.IndexOf(keywords, value);
            if (index >= 0)
            {
                size = medium * factors[index];
                return true;
            }

            // Zero or negative lengths are refused, so "0px" sets no font size.
            return TryParseLength(value, out size) && size > 0;
        }

        /// <summary>
        /// Named colours, "#rrggbb" and "rgb(r,g,b)"; null for anything else.
        /// </summary>
        private static Brush ColorBrush(string value)
        {
            try
            {
                // The text between "rgb(" and ")" is split at commas: "rgb(255, 0, 0)" gives red.
                // Fewer than three parts or a number above 255 throw, and the catch turns that
                // into null.
                if (value.StartsWith("rgb(", StringComparison.Ordinal) && value.EndsWith(")", StringComparison.Ordinal))
                {
                    string[] parts = value.Substring(4, value.Length - 5).Split(',');
                    return new SolidColorBrush(Color.FromRgb(byte.Parse(parts[0].Trim(), CultureInfo.InvariantCulture),
                                                             byte.Parse(parts[1].Trim(), CultureInfo.InvariantCulture),
                                                             byte.Parse(parts[2].Trim(), CultureInfo.InvariantCulture)));
                }

                // Other forms go to the WPF brush converter, which reads colour names and "#" hex
                // values; anything it rejects throws and ends as null.
                return (Brush)new BrushConverter().ConvertFromInvariantString(value);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
