namespace WinGAEB.LVView
{
   using System.Windows.Controls;
   using System.Windows;

   /// <summary>Special Grid for the Listview that reacts on exceptions</summary>
   public class LVGrid : Grid
   {
      /// <summary>Arranges the Grids childs</summary>
      /// <param name="arrangeSize"></param>
      /// <returns>The realized size</returns>
      protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeSize)
      {
         Size _renderedSize;

         _renderedSize = new Size();

         try
         {
            // A failing child layout is swallowed, and the grid reports its measured size instead.
            // The view then keeps working when a single item cannot be arranged.
            _renderedSize = base.ArrangeOverride(arrangeSize);
         }
         catch
         {
            _renderedSize = DesiredSize;
         }

         return _renderedSize;
      }
   }
}
