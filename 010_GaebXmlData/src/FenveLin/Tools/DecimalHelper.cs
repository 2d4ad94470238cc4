/*
 * Reads a decimal's scale, the number of digits after the point.
 */
namespace FenveLin.Tools
{
   /// <summary>
   /// https://stackoverflow.com/questions/763942/decimal-decimal-places
   /// </summary>
   public static class DecimalHelper
   {
      public static int Precision(this decimal number)
      {
         // Bits 16–23 of GetBits()[3] hold the scale; 1.250m gives 3.
         return decimal.GetBits(number)[3] >> 16 & 0xff;
      }
   }
}
