/*
 * Builds alpha masks from images and applies them. Crop scales a source to cover a target size and
 * centers it. GenerateMask reads the alpha byte of each pixel into a one-byte-per-pixel array.
 * Mask(Image, byte[]) writes such an array into a bitmap's alpha channel in place. Mask(Image,
 * Image) chains the three: it crops the source to the mask's size, reads the mask's alpha and
 * stamps it onto the crop. The path overloads return null for missing files or for the caught load
 * failures.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;

namespace Coffee.Common
{
    public static class ImageUtilities
    {
        #region Mask

        /// <summary>
        /// Generate mask byte array from a image file.
        /// </summary>
        public static byte[] GenerateMask(string path)
        {
            //判斷是否存在
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                // Image.FromFile raises OutOfMemoryException for a file it can't read as an image,
                // so that type is caught along with the argument and I/O ones, and each ends in a
                // null result.
                Image i = Image.FromFile(
                    path);
                byte[] r = GenerateMask(i, i.Width, i.Height);
                i.Dispose();
                return r;
            }
            catch (OutOfMemoryException)
            {
            }
            catch (ArgumentException)
            {
            }
            catch (System.IO.IOException)
            {
            }
            return null;
        }

        /// <summary>
        /// Generate Mask from a Image.
        /// </summary>
        public static byte[] GenerateMask(Image mask, int width, int height)
        {
            if (mask == null || width <= 0 || height <= 0)
            {
                return null;
            }
            Image tmp = mask.GetThumbnailImage(width, height, null, IntPtr.Zero);
            BitmapData data = (tmp as Bitmap).LockBits(
                new Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly,
                PixelFormat.Format32bppArgb);
            // At 32 bits per pixel each row is exactly width*4 bytes, so one flat copy from Scan0
            // covers every row.
            byte[] buffer = new byte[width * height * 4];
            byte[] ret = new byte[width * height];
            Marshal.Copy(data.Scan0, buffer, 0, buffer.Length);
            for (int i = 0; i < buffer.Length; i += 4)
            {
                // In Format32bppArgb memory each pixel is laid out B, G, R, A, so offset 3 is
                // alpha; for a 2×2 image, buffer[7] holds the second pixel's alpha and lands in
                // ret[1].
                ret[i / 4] = buffer[i + 3];
            }
            (tmp as Bitmap).UnlockBits(data);
            tmp.Dispose();
            return ret;
        }

        /// <summary>
        /// Generate Image with mask.
        /// </summary>
        public static Image Mask(Image source, Image mask)
        {
            if (mask == null || source == null)
            {
                return null;
            }
            // Crop returns a new bitmap, so the result is separate from source and the caller owns
            // and disposes it.
            Image tmp = Crop(source, mask.Width, mask.Height);
            if (tmp == null)
            {
                return null;
            }
            Mask(tmp, GenerateMask(mask, mask.Width, mask.Height));
            return tmp;
        }

        /// <summary>
        /// Generate masked Image from a source file and a mask file.
        /// </summary>
        public static Image Mask(string sourcePath, string maskPath)
        {
            if (!File.Exists(sourcePath) || !File.Exists(maskPath))
            {
                return null;
            }
            try
            {
                Image i = Image.FromFile(
                    sourcePath);
                Image m = Image.FromFile(
                    maskPath);
                Image r = Mask(i, m);
                m.Dispose();
                i.Dispose();
                return r;
            }
            catch (OutOfMemoryException)
            {
            }
            catch (ArgumentException)
            {
            }
            catch (System.IO.IOException)
            {
            }
            return null;
        }

        /// <summary>
        /// Set mask for image.
        /// </summary>
        public static void Mask(Image image, byte[] mask)
        {
            // A mask whose length differs from the pixel count leaves the image untouched, so a
            // null mask from GenerateMask makes this call do nothing.
            if (image == null || mask == null ||
                mask.Length != (image.Width * image.Height))
            {
                return;
            }
            BitmapData data = (image as Bitmap).LockBits(
                new Rectangle(0, 0, image.Width, image.Height),
                ImageLockMode.ReadWrite,
                PixelFormat.Format32bppArgb
            );
            byte[] buffer = new byte[image.Width * image.Height * 4];
            Marshal.Copy(data.Scan0, buffer, 0, buffer.Length);
            for (int i = 0; i < buffer.Length; i += 4)
            {
                buffer[i + 3] = mask[i / 4];
            }
            // The edited buffer must be copied back before UnlockBits, or the new alpha values
            // never reach the bitmap; the colour bytes pass through unchanged.
            Marshal.Copy(buffer, 0, data.Scan0, buffer.Length);
            (image as Bitmap).UnlockBits(data);
        }

        #endregion

        #region Crop

        /// <summary>
        /// crop a Image.
        /// </summary>
        public static Image Crop(Image source, int width, int  height)
        {
            if (source == null || width <= 0 || height <= 0)
            {
                return null;
            }
            Image tmp;
            //判斷如何切割
            if (((float)source.Width / (float)source.Height) > ((float)width / (float)height))
            {
                // Source wider than the target, so match the height and let the width overflow: a
                // 400×200 source into 100×100 compares 2 > 1, gives a 200×100 bitmap and draws it
                // at x = (100-200)/2 = -50, which keeps the middle 100 columns.
                tmp = new Bitmap(
                    source,
                    (height * source.Width) / source.Height,
                    height
                );
            }
            else
            {
                tmp = new Bitmap(
                    source,
                    width,
                    (width * source.Height) / source.Width
                );
            }
            Bitmap result = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(result);
            g.DrawImage(tmp, (width - tmp.Width) / 2, (height - tmp.Height) / 2);
            g.Save();
            g.Dispose();
            tmp.Dispose();
            return result;
        }

        #endregion
    }
}
