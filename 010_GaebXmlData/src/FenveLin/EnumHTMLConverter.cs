/*
 * Maps ElementType values to HTML tag names and builds markup from them: opening, closing and
 * self-closing tags, plus image and text-input tags. CompleteHtmlTag is the main entry point. It
 * either emits full tags or, in breaks-only mode, keeps the content and replaces block-like
 * elements with a trailing br, using IsBreakTag and EmulatedByBreak to decide. The private
 * HtmlTagName supplies the name to every builder; it returns "" for twr and twd and null for
 * unlisted values, and both render as an empty tag name.
 */
namespace FenveLin
{
    public static class EnumHTMLConverter
    {
        /// <summary>
        /// Several values share a name: pbr maps to "br" and Root to "div". link becomes "a", Image
        /// becomes "img", and button becomes "Button" with a capital letter.
        /// </summary>
        private static string HtmlTagName(this ElementType input)
        {
            string tag = null;

            switch (input)
            {
                case ElementType.br:
                    tag = "br";
                    break;
                case ElementType.button:
                    tag = "Button";
                    break;
                case ElementType.div:
                    tag = "div";
                    break;
                case ElementType.Image:
                    tag = "img";
                    break;
                case ElementType.li:
                    tag = "li";
                    break;
                case ElementType.link:
                    tag = "a";
                    break;
                case ElementType.ol:
                    tag = "ol";
                    break;
                case ElementType.p:
                    tag = "p";
                    break;
                case ElementType.pbr:
                    tag = "br";
                    break;
                case ElementType.Root:
                    tag = "div";
                    break;
                case ElementType.span:
                    tag = "span";
                    break;
                case ElementType.table:
                    tag = "table";
                    break;
                case ElementType.td:
                    tag = "td";
                    break;
                case ElementType.th:
                    tag = "th";
                    break;
                case ElementType.tr:
                    tag = "tr";
                    break;
                case ElementType.twr:
                case ElementType.twd:
                    tag = "";
                    break;
                case ElementType.ul:
                    tag = "ul";
                    break;
            }

            return tag;
        }

        /// <summary>
        /// Return HTML markup with all required tags including optional content.
        /// </summary>
        /// <param name="content">(Optional) Formatting enclosed content.</param>
        /// <returns>HTML string with formatting markup.</returns>
        public static string CompleteHtmlTag(this ElementType input, string style, string content, bool breaksOnly)
        {
            string ret = null;

            // Check for tags that emulate HTML breaks and return such HTML
            if (breaksOnly)
            {
                // Break types return a bare self-closing tag, for example br gives "<br />";
                // content and style are dropped.
                if (input.IsBreakTag())
                {
                    ret = "<" + input.HtmlTagName() + " />";
                }
                else
                {
                    // Image and link return null here. Other values return their content, with
                    // "<br />" appended when EmulatedByBreak is true and the content is non-empty,
                    // for example p with "Text" gives "Text<br />". Style is never used in this
                    // mode.
                    switch (input)
                    {
                        // A subset of tags that do NOT produce breaks and must not be returned
                        case ElementType.Image:
                        case ElementType.link: break;

                        default:
                            if (input.EmulatedByBreak() && !string.IsNullOrEmpty(content))
                            {
                                ret = content + "<br />";
                            }
                            else
                            {
                                ret = content; // May not emulate a break but still require content to carry formatting
                            }
                            break;
                    }
                }
            }
            else
            {
                // No breaks only
                if ((input.IsSingleHtmlTag()) || (content == null) || (content.Length == 0))
                {
                    if (input.IsSingleHtmlTag() || input == ElementType.Image)
                    {
                        ret = "<" + input.HtmlTagName() + " />";
                    }
                    else
                    {
                        ret = input.HtmlOpenTag(style) + input.HtmlCloseTag();
                    }
                }
                else
                {
                    // With content, Image and link return null. Other values wrap the content, for
                    // example span with style "color:red" and content "Hi" gives <span
                    // style="color:red">Hi</span>.
                    switch (input)
                    {
                        case ElementType.Image:
                        case ElementType.link: break;
                        default:
                            ret = input.HtmlOpenTag(style) + content + input.HtmlCloseTag();
                            break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns null unless input is Image. Values are HTML-encoded before insertion.
        /// </summary>
        public static string HtmlImageTag(this ElementType input, string src, string alt, string title)
        {
            // src, alt and title are HTML-encoded. The title attribute is left out when title is
            // null or empty, and otherwise a title such as "A&B" becomes title="A&amp;B".
            string ret = null;

            if (input == ElementType.Image)
            {
                string extendedTitle = "";
                if ((title != null) && (title.Length > 0))
                {
                    extendedTitle = "title=\"" + System.Net.WebUtility.HtmlEncode(title) + "\" ";
                }
                ret = "<" + input.HtmlTagName() + " src=\"" + System.Net.WebUtility.HtmlEncode(src) + "\" alt=\"" + System.Net.WebUtility.HtmlEncode(alt) + "\" " + extendedTitle + "/>";
            }

            return ret;
        }

        /// <summary>
        /// Returns null unless input is span, and then returns a text input with fixed size 30 and
        /// maxlength 40. The name is inserted as given.
        /// </summary>
        public static string HtmlInputTag(this ElementType input, string name)
        {
            string ret = null;

            if (input == ElementType.span)
            {
                string extendedTitle = "name=\"" + name + "\" ";
                ret = "<input " + extendedTitle + "type=\"text\" size=\"30\" maxlength=\"40\" />";
            }

            return ret;
        }



        /// <summary>
        /// Return HTML markup of an open tag.
        /// </summary>
        /// <returns>HTML open tag string.</returns>
        public static string HtmlOpenTag(this ElementType input, string style)
        {
            string ret = null;

            // The style attribute is added only when style has at least two characters, so a
            // one-character style gives the same tag as no style.
            if ((style != null) && (style.Length > 1))
            {
                ret = "<" + input.HtmlTagName() + " style=\"" + style + "\">";

            }
            else
            {
                ret = "<" + input.HtmlTagName() + ">";
            }
            return ret;
        }

        /// <summary>
        /// Return HTML markup of a closing tag.
        /// </summary>
        /// <returns>HTML closing tag string.</returns>
        public static string HtmlCloseTag(this ElementType input)
        {
            // CompleteHtmlTag calls this only for values that are not break tags, so every closing
            // tag it emits matches an opening tag from HtmlOpenTag.
            return "</" + input.HtmlTagName() + ">";
        }

        /// <summary>
        /// Return true if enum maps to an entire HTML instruction on its own.
        /// </summary>
        public static bool IsSingleHtmlTag(this ElementType input)
        {
            // Equal to IsBreakTag, so only br and pbr count as single tags.
            return input.IsBreakTag();
        }

        public static bool IsBreakTag(this ElementType input)
        {
            bool ret = false;

            switch (input)
            {
                case ElementType.br:
                case ElementType.pbr:
                    ret = true;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Returns true if a simple break tag ("br") or its equivalent is required to emulate enum input.
        /// </summary>
        public static bool EmulatedByBreak(this ElementType input)
        {
            // True for br, li, p, pbr and tr; false for every other value, including values not
            // listed.
            bool ret = false;

            switch (input)
            {
                case ElementType.br:
                    ret = true;
                    break;
                case ElementType.button:
                case ElementType.div:
                case ElementType.Image:
                    ret = false;
                    break;
                case ElementType.li:
                    ret = true;
                    break;
                case ElementType.link:
                case ElementType.ol:
                    ret = false;
                    break;
                case ElementType.p:
                    ret = true;
                    break;
                case ElementType.pbr:
                    ret = true;
                    break;
                case ElementType.span:
                case ElementType.Root:
                case ElementType.table:
                case ElementType.td:
                case ElementType.th:
                    ret = false;
                    break;
                case ElementType.tr:
                    ret = true;
                    break;
                case ElementType.twd:
                case ElementType.twr:
                case ElementType.ul:
                default:
                    ret = false;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// The same "&lt;br /&gt;" string that CompleteHtmlTag appends in breaks-only mode.
        /// </summary>
        public static string BreakMarkup { get { return "<br />"; } }
    }
}
