using System;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Media;

namespace WinGAEBConsole
{
    public class GAEBWPFStyleInfo : IComparable
    {
        private string _GAEBStyleName = "";
        private DependencyProperty _depProp;
        private Dictionary<string, object> _styleValues;
        private StyleType _styleType;
        /// <summary>
        /// Default value applied when a description gives no value for this style.
        /// </summary>
        private object _wpfStyleDefault;

        /// <summary>
        /// Constructor
        /// </summary>
        public GAEBWPFStyleInfo()
        {
            _styleValues = new Dictionary<string, object>();
            // New styles default to TextBlock until StyleType is set.
            _styleType = StyleType.TextBlock;
        }

        public int CompareTo(object obj)
        {
            // The argument must be a string style name or another style info; any other type throws
            // InvalidCastException, so sorting compares by name only.
            GAEBWPFStyleInfo other = obj as GAEBWPFStyleInfo;
            string name = other != null ? other.StyleName : (string)obj;
            return _GAEBStyleName.CompareTo(name);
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
        /// Method that adds a value to the style
        /// E.g.:  bold, ***
        /// </summary>
        /// <param name="gaebStyleVal">string</param>
        /// <param name="wpfStyleVal">Object</param>
        public void AddStyleValue(string gaebStyleVal, object wpfStyleVal)
        {
            // The first value added for a key wins; later duplicates are ignored without error.
            if (!_styleValues.ContainsKey(gaebStyleVal)) _styleValues.Add(gaebStyleVal, wpfStyleVal);
        }

        /// <summary>
        /// Method that checks, if a specific value of the style exists
        /// E.g.:  bold
        /// </summary>
        /// <param name="value">string</param>
        /// <returns>bool</returns>
        public bool ContainsGAEBValue(string value)
        {
            return _styleValues.ContainsKey(value);
        }

        /// <summary>
        /// Method, that returns the object for the WPF DependencyProperty of this style
        /// </summary>
        /// <param name="value">string</param>
        /// <returns>Object</returns>
        public object GetWPFValue(string value)
        {
            object value2 = null;
            if (_depProp == TextBlock.FontFamilyProperty) //font-family
            {
                // Font names are not looked up in the value table: any name becomes a family with
                // Arial as fallback, so "Times" yields "Times,Arial".
                value2 = new FontFamily(value + ",Arial");
            }
            else
            {
                // For other properties an unknown value leaves value2 null, so callers get null
                // rather than an exception.
                _styleValues.TryGetValue(value, out value2);
            }
            return value2;
        }
    }
}
