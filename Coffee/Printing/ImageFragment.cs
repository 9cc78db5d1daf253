/*
 * Loads an image file from the stored path to report and draw its height when scaled to the full
 * page width, keeping its aspect ratio. Measure and Draw each load the file anew and dispose it,
 * returning 0 if loading fails.
 */
using System.Drawing;

namespace Coffee.Printing {
  public class ImageFragment : IPrintPageFragment {
    string Path;
    public float Measure(Graphics g, float pageWidth) {
      Image image = null;
      try {
        image = Image.FromFile(Path);
      }
      catch (System.ArgumentException) {
        // A missing, unreadable or invalid image file gives zero height instead of an exception.
        return 0;
      }
      catch (System.IO.IOException) {
        return 0;
      }
      catch (System.OutOfMemoryException) {
        return 0;
      }
      if (image != null) {
        // Height scales by the width ratio: a 400×200 image on an 800-wide page gives 200*800/400
        // = 400.
        float height = image.Height * pageWidth / image.Width;
        image.Dispose();
        return height;
      }
      return 0;
    }
    public float Draw(Graphics g, float offset, float pageWidth) {
      if (Path == null)
        return 0;
      Image image = null;
      try {
        image = Image.FromFile(Path);
      }
      catch (System.ArgumentException) {
        return 0;
      }
      catch (System.IO.IOException) {
        return 0;
      }
      catch (System.OutOfMemoryException) {
        return 0;
      }
      if (image != null) {
        // The image is drawn from the left edge at offset, stretched to the page width.
        g.DrawImage(image, new RectangleF(0, offset, pageWidth, image.Height * pageWidth / image.Width));
        float height = image.Height * pageWidth / image.Width;
        image.Dispose();
        return height;
      }
      return 0;
    }

    public ImageFragment(string path) {
      Path = path;
    }
  }
}
