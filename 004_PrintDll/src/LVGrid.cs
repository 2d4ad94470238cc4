/*
 * A Grid whose arrange pass catches any layout exception and reports its DesiredSize as the
 * arranged size instead.
 */
using System.Windows;
using System.Windows.Controls;

namespace PrintDll
{
    public class LVGrid : Grid
    {
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            try
            {
                return base.ArrangeOverride(arrangeSize);
            }
            catch
            {
                return DesiredSize;
            }
        }
    }
}
