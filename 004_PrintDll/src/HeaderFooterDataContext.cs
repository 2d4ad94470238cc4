/*
 * Carries the page number, page count and print date for one header or footer, plus a parent
 * object that the header template binds through via ParentDataContext. All values are set by the
 * constructor or the plain properties.
 */
using System.Windows;

namespace PrintDll
{
    /// <summary>
    /// DataContext for the header and the footer,
    /// since the DataContext does not pass through here
    /// </summary>
    public class HeaderFooterDataContext
    {
        #region fields
        int pageNumber;
        int pageCount;
        string _printDate;
        object parentDataContext;
        #endregion

        #region properties
        public object ParentDataContext
        {
            get { return parentDataContext; }
            set { parentDataContext = value; }
        }

        public int PageCount
		{
			get { return pageCount; }
			set { pageCount = value; }
		}
		public int PageNumber
		{
			get { return pageNumber; }
			set { pageNumber = value; }
		}
		public string PrintDate
		{
			get { return _printDate; }
			set { _printDate = value; }
		}
		#endregion

		#region public methods
		/// <summary>
		/// Returns only the page number, for example "3" for page 3 of 10.
		/// </summary>
		public override string ToString()
		{
			return pageNumber.ToString();
		}
		#endregion

		public HeaderFooterDataContext(object parentDataContext, int pageNumber, int pageCount, string printDate)
		{
			PageCount = pageCount;
			PageNumber = pageNumber;
			PrintDate = printDate;
			ParentDataContext = parentDataContext;
		}
	}
}
