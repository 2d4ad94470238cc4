/*
 * Builds one fixed-width DA11 export line of a GAEB90 file. The setters pad or cut values into a
 * GAEB90ExportLineDA11. Formula and LongComment share its Text field, and setting LongComment
 * switches the line to the comment layout. SaveToString then joins the fields into either a
 * comment line marked "*" or a formula line marked "P". It takes the line number from the static
 * counter shared through GAEB90ExportLineDA11.
 */
using System;
using System.Collections.Generic;

namespace WinGAEB.Tools
{
    public class DA11ExportNode
    {
        /// <summary>
        /// Field widths in characters; all three fit inside the 55-space padding literal used by
        /// the setters.
        /// </summary>
        public const int FORMULA_LENGTH = 38;
        public const int COMMENT_LENGTH = 9;
        public const int LONG_COMMENT_LENGTH = 55;

        public GAEB90ExportLineDA11 LineDA11 { get; set; }
        List<GAEB90ExportLineDA11> _linesDA11;

        public DA11ExportNode()
        {
            LineDA11 = new GAEB90ExportLineDA11();
            _linesDA11 = new List<GAEB90ExportLineDA11>();
        }

        public String OZ { set { LineDA11.OZ = value; } }

        /// <summary>
        /// Null or empty leaves Text unchanged; shorter values are right-padded with spaces and
        /// longer ones cut. Example: "2*3" becomes "2*3" followed by 35 spaces, 38 characters in
        /// all.
        /// </summary>
        public String Formula
        {
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    if (value.Length == FORMULA_LENGTH)
                    {
                        LineDA11.Text = value;
                    }
                    else if (value.Length > FORMULA_LENGTH)
                    {
                        LineDA11.Text = value.Substring(0, FORMULA_LENGTH);
                    }
                    else
                    {
                        LineDA11.Text = value + "                                                       ".Substring(0, FORMULA_LENGTH - value.Length);
                    }
                }
            }
        }

        public String FormulaType { set { LineDA11.FormulaType = value; } }

        /// <summary>
        /// Same pad-or-cut rule with width 9; null or empty gives nine spaces.
        /// </summary>
        public String Comment
        {
            set
            {
                if (value != null && value.Length > 0)
                {
                    if (value.Length == COMMENT_LENGTH)
                    {
                        LineDA11.Comment = value;
                    }
                    else if (value.Length > COMMENT_LENGTH)
                    {
                        LineDA11.Comment = value.Substring(0, COMMENT_LENGTH);
                    }
                    else
                    {
                        LineDA11.Comment = value + "                                                       ".Substring(0, COMMENT_LENGTH - value.Length);
                    }
                }
                else
                {
                    LineDA11.Comment = "         ";
                }
            }
        }

        /// <summary>
        /// Marks the line as comment before filling Text to 55 characters; null or empty gives 55
        /// spaces. Formula does not reset the flag, so once LongComment is set the comment layout
        /// is used.
        /// </summary>
        public String LongComment
        {
            set
            {
                LineDA11.LineIsComment = true;
                if (value != null && value.Length > 0)
                {
                    if (value.Length == LONG_COMMENT_LENGTH)
                    {
                        LineDA11.Text = value;
                    }
                    else if (value.Length > LONG_COMMENT_LENGTH)
                    {
                        LineDA11.Text = value.Substring(0, LONG_COMMENT_LENGTH);
                    }
                    else
                    {
                        LineDA11.Text = value + "                                                       ".Substring(0, LONG_COMMENT_LENGTH - value.Length);
                    }
                }
                else
                {
                    LineDA11.Text = "                                                       ";
                }
            }
        }


        /// <summary>
        /// Without printLineTypeAndOz, the two-character type and the nine-character OZ are blank.
        /// The OZ is also blank unless it is exactly 9 characters long. The static line counter is
        /// read here, not advanced.
        /// </summary>
        public String SaveToString(Boolean printLineTypeAndOz)
        {
            String ret = "";
            String controll = "  ";
            if (printLineTypeAndOz)
            {
                controll = "11";
            }
            String oz = "         ";
            if (printLineTypeAndOz && !String.IsNullOrEmpty(LineDA11.OZ) && LineDA11.OZ.Length == 9)
            {
                oz = LineDA11.OZ;
            }
            if (LineDA11.LineIsComment)
            {
                // Comment layout: 2 + 9 + 1 + 1 characters, then 55 text characters ending at
                // column 68, followed by 12 blanks, Blattnummer, Zeile, Index and 5 blanks.
                LineDA11.Zeile = GAEB90ExportLineDA11._zeileCounter.ToString();
                String space1 = " ";
                String star = "*";
                String text = LineDA11.Text;
                String comment = "            ";
                String y = LineDA11.Blattnummer + LineDA11.Zeile + LineDA11.Index;
                String x = "     ";
                ret = String.Format("{0}{1}{2}{3}{4}{5}{6}{7}", controll, oz, space1, star, text, comment, y, x);
            }
            else
            {
                // Formula layout: 2 + 9 characters, a blank, "P", the 9-character comment and 7
                // blanks, 29 characters in all, then FormulaType, 38 text characters, Blattnummer,
                // Zeile, Index and 5 blanks.
                LineDA11.Zeile = GAEB90ExportLineDA11._zeileCounter.ToString();
                String space1 = " ";
                String art = "P";
                String comment = LineDA11.Comment;
                String space2 = " ";
                String space3 = "      ";
                String type = LineDA11.FormulaType;
                String text = LineDA11.Text;
                String y = LineDA11.Blattnummer + LineDA11.Zeile + LineDA11.Index;
                String x = "     ";
                ret = String.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}", controll, oz, space1, art, comment, space2, space3, type, text, y, x);
            }
            return ret;
        }
    }



}
