using System.Drawing;

namespace GARTATRO
{
    /// <summary>Small images that the web console makes itself.</summary>
    public static class ThumbImage
    {
        /// <summary>A width x height image filled with color and bordered with border (both hex codes, '#' optional).</summary>
        public static Bitmap MakeColoredImage(string color, string border, int width, int height)
        {
            var image = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(image))
            using (var fill = new SolidBrush(ColorTranslator.FromHtml("#" + color.TrimStart('#'))))
            using (var pen = new Pen(ColorTranslator.FromHtml("#" + border.TrimStart('#'))))
            {
                graphics.FillRectangle(fill, 0, 0, width, height);
                graphics.DrawRectangle(pen, 0, 0, width - 1, height - 1);
            }
            return image;
        }
    }
}
