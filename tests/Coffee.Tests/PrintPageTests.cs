using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Coffee.Printing;
using Xunit;

namespace Coffee.Tests
{
    /// <summary>
    /// Guards PrintPage.Save: an image and a table stacked on one page are saved as one picture of
    /// the page's width.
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
    }
}
