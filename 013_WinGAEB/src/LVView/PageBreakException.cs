namespace WinGAEB.LVView
{
   using System;

   /// <summary>Signals that a page break is requested for an item</summary>
   public class PageBreakException : Exception
   {
      /// <summary>Constructor</summary>
      public PageBreakException()
      {
      }
   }
}
