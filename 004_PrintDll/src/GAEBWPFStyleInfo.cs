/*
 * Holds one GAEB style's mapping from GAEB value strings to WPF values for a single dependency
 * property. Values are registered with AddStyleValue and looked up through ContainsGAEBValue and
 * GetWPFValue. For the font family property, GetWPFValue builds the value from the string itself
 * instead of using the table.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WinGAEB;

namespace PrintDll
{
    public class GAEBWPFStyleInfo: IComparable
    {
        private string _GAEBStyleName = "";

        // GAEB style values mapped to their WPF values
        private Dictionary<string, object> _styleValues = new Dictionary<string, object>();

        
        private DependencyProperty _depProp;
        
        StyleType _styleType = StyleType.TextBlock;

        private object _wpfStyleDefault;

        public GAEBWPFStyleInfo() : base()
        {
        }

        /// <summary>
        /// obj must be a string, which is compared with StyleName; any other type throws
        /// InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            string s = (string)obj;
            return string.Compare(StyleName, s);
        }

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

        public object WPFStyleDefault
        {
            get { return _wpfStyleDefault; }
            set { _wpfStyleDefault = value; }
        }

        public StyleType StyleType
        {
            set { _styleType = value; }
        }

        /// <summary>
        /// A duplicate key keeps its first value.
        /// </summary>
        public void AddStyleValue(string gaebStyleVal, object wpfStyleVal)
        {
            if (!_styleValues.ContainsKey(gaebStyleVal))
                _styleValues.Add(gaebStyleVal, wpfStyleVal);
        }

        public bool ContainsGAEBValue(string value)
        {
            return _styleValues.ContainsKey(value);
        }


        /// <summary>
        /// Returns null for an unmapped value. A font name gets Arial as its fallback family, so
        /// "Courier" becomes the family list "Courier,Arial".
        /// </summary>
        public object GetWPFValue(string value)
        {
            object returnValue = null;

            // If a FontFamily is specified, we need to create one dynamically.
            if (_depProp == TextBlock.FontFamilyProperty)
                returnValue = new FontFamily(value+",Arial");

            else
                _styleValues.TryGetValue(value, out returnValue);

            return returnValue;
        }
        
    }
}
