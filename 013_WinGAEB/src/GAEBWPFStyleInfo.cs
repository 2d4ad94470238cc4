/*
 * Holds, for one GAEB style name, a table from GAEB style value strings to WPF values, plus the
 * WPF dependency property those values are meant for. Callers fill the table with AddStyleValue,
 * test keys with ContainsGAEBValue and translate with GetWPFValue, which skips the table for font
 * families.
 */
using System;
using System.Collections.Generic;
using GAEB.Xml.StyleElements;
using System.Windows;
using GAEB.Xml;
using System.Windows.Controls;
using System.Windows.Media;

namespace WinGAEB
{
    public class GAEBWPFStyleInfo : IComparable
    {
        private string _GAEBStyleName = "";
        private DependencyProperty _depProp = null;
        private Dictionary<string, object> _styleValues = new Dictionary<string, object>();
        private object _wpfStyleDefault = null;
        private StyleType _styleType = StyleType.TextBlock;


        /// <summary>
        /// Compares the style name with a plain string, not with another style info, so any sort or
        /// search must pass a name; the comparison is culture-sensitive.
        /// </summary>
        public int CompareTo(object obj)
        {
            string o_string = (string)obj;
            return _GAEBStyleName.CompareTo(o_string);
        }

        #region public properties
        public string StyleName
        {
            get { return _GAEBStyleName; }
            set { _GAEBStyleName = value; }
        }

        public DependencyProperty WPFDependencyProperty
        {
            get { return _depProp; }
            set { _depProp = value; }
        }

        public Object WPFStyleDefault
        {
            get { return _wpfStyleDefault; }
            set { _wpfStyleDefault = value; }
        }

        public StyleType StyleType
        {
            set { this._styleType = value; }
        }

        #endregion

        #region public methods
        public void AddStyleValue(string gaebStyleVal, Object wpfStyleVal)
        {
            // A duplicate GAEB value is ignored, so the first mapping added wins.
            if (!_styleValues.ContainsKey(gaebStyleVal))
                _styleValues.Add(gaebStyleVal, wpfStyleVal);
        }

        public bool ContainsGAEBValue(string value)
        {
            return _styleValues.ContainsKey(value);
        }

        public Object GetWPFValue(string value)
        {
            Object o = null;
            // For the FontFamily property the table is not read: "Courier" gives the family list
            // "Courier,Arial", so WPF falls back to Arial; for other properties an unknown value
            // returns null.
            if (_depProp == TextBlock.FontFamilyProperty)
            {
                o = new FontFamily(value + ",Arial");
            }
            else
            {
                _styleValues.TryGetValue(value, out o);
            }
            return o;
        }
        #endregion
    }
}
