using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Coffee.Printing;
using Xunit;

namespace Coffee.Tests
{
    /// <summary>
    /// Guards the printed page: an image and a table stacked on one page are saved as one picture of
    /// the page's width, and a table wider than the page is fitted to it.
    /// </summary>
    public class PrintPageTests
    {
        [Fact]
        public void APageWithAnImageAndATableIsSavedAsAPictureOfThePageWidth()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "coffee-print-" + Guid.NewGuid())).FullName;
            try
            {
                string logo = Path.Combine(folder, "logo.png");
                using (var bitmap = new Bitmap(40, 20))
                    bitmap.Save(logo, ImageFormat.Png);
                var table = new TableFragment { DrawHeaderBorder = true, DrawBodyBorder = true };
                table.SetColumns("Item", "Qty", "Price");
                table.AddRow("Latte", "2", "900円");
                table.AddRow("Scone", "1", "350円");
                string receipt = Path.Combine(folder, "receipt.jpg");

                Assert.True(new PrintPage(200, new ImageFragment(logo), table).Save(receipt));
                using (var page = Image.FromFile(receipt))
                {
                    Assert.Equal(ImageFormat.Jpeg, page.RawFormat);
                    Assert.Equal(200, page.Width);
                    // The 40x20 image takes 100 at full width; the table takes the rest.
                    Assert.True(page.Height > 100, "height " + page.Height);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ATableWiderThanThePageShrinksItsWrappingColumnsToThePageWidth()
        {
            var table = new TableFragment();
            table.SetColumns("A", "B", "C");
            table.AddRow("Iced coffee with condensed milk, less ice and extra sugar on the side", "wwwwwwww", "ww");
            using (var bitmap = new Bitmap(600, 300))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    table.Draw(g, 0, 100);
                }
                // The narrow columns stop at their headers' widths and the first takes the rest,
                // so nothing is drawn past the 100 points asked for (a glyph may overhang a little).
                for (int x = 110; x < bitmap.Width; x++)
                    for (int y = 0; y < bitmap.Height; y++)
                        Assert.True(bitmap.GetPixel(x, y).R > 128, "ink at " + x + "," + y);
            }
        }
    }
}
