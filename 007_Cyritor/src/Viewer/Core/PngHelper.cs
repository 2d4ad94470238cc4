/*
 * Writes a copy of a PNG with its colour channels multiplied by alpha and returns the new path;
 * any non-PNG path is handed back unchanged.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Cyritor.Viewer.Core
{
    public static class PngHelper
    {
        public static string FixImage(string imagePath)
        {
            // The extension check is case-sensitive, so a .PNG file is returned as is.
            if (System.IO.Path.GetExtension(imagePath) != ".png")
            {
                return imagePath;
            }

            // Only the three letters png are cut and the dot is kept, so images/a.png becomes
            // images/a._fixed.png.
            var fixedPath = imagePath.Substring(0, imagePath.Length - 3) + "_fixed.png";

            // premultiply the colour channels by alpha
            var bitmap = (Bitmap)Image.FromFile(imagePath);
            for (var i = 0; i < bitmap.Width; i++)
            {
                for (var j = 0; j < bitmap.Height; j++)
                {
                    var pixelColor = bitmap.GetPixel(i, j);
                    var alpha = pixelColor.A / 255.0f;
                    // For A = 128 and R = 200, alpha is about 0.502, and the byte cast truncates
                    // 100.4 to 100.
                    var red = (byte)(pixelColor.R * alpha);
                    var green = (byte)(pixelColor.G * alpha);
                    var blue = (byte)(pixelColor.B * alpha);

                    bitmap.SetPixel(i, j, Color.FromArgb(pixelColor.A, red, green, blue));
                }
            }

            // The source file is released once the output is saved, and its output is rewritten
            // on every call.
            bitmap.Save(fixedPath, ImageFormat.Png);
            bitmap.Dispose();
            return fixedPath;
        }
    }
}
