using System;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Coffee.Printing
{
	/// <summary>
	/// Represents a page to print
	/// </summary>
	public class PrintPage
	{
        #region Public Methods
        /// <summary>
        /// Prints this page to the system printer.
        /// This method returns true unless an error or printing not supported is encountered.
        /// </summary>
        /// <param name="printerName">Sets a custom printer name before printing the page</param>
        public bool Print(string printerName = null)
        {
            if (!PrintingInformation.CanPerformPrintingOperation)
                return false;
            try
            {
                lock (Printing)
                {
                    if (printerName != null)
                        document.PrinterSettings.PrinterName = printerName;
                    document.Print();
                }
            }
            catch (InvalidPrinterException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Saves this page to a JPEG image at the source path.
        /// This method returns true unless an error or printing not supported is encountered.
        /// </summary>
        public bool Save(string path)
        {
            if (!PrintingInformation.CanPerformPrintingOperation)
                return false;
            float pageHeight = 0;
            // A throwaway 1x1 bitmap supplies a Graphics for measuring before the real size is
            // known.
            Bitmap bitmap = new Bitmap(1, 1);
            Graphics g = Graphics.FromImage(bitmap);
            for (int i = 0; i < Fragments.Count; i++)
            {
                pageHeight += Fragments[i].Measure(g, Width);
            }
            bitmap.Dispose();
            // Width and height are rounded to whole pixels; a zero total height makes this
            // constructor throw, so such a page is reported as not saved.
            int pixelWidth = (int)Math.Round(Width), pixelHeight = (int)Math.Round(pageHeight);
            if (pixelWidth <= 0 || pixelHeight <= 0)
                return false;
            bitmap = new Bitmap(pixelWidth, pixelHeight);
            g = Graphics.FromImage(bitmap);
            g.FillRectangle(new SolidBrush(Color.White), 0, 0, Width, pageHeight);
            pageHeight = 0;
            for (int i = 0; i < Fragments.Count; i++)
            {
                // Each fragment draws at the running height and returns its own height, so
                // fragments stack top to bottom.
                pageHeight += Fragments[i].Draw(g, pageHeight, Width);
            }
            try
            {
                g.Save();
                bitmap.Save(path, ImageFormat.Jpeg);
				g.Dispose();
				bitmap.Dispose();
                return true;
            }
            catch (ExternalException)
            {
				return false;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The fragments that compose this page (typically TableFragment objects)
        /// </summary>
		public List<IPrintPageFragment> Fragments { get; private set; }
        /// <summary>
        /// The width of the page to print (in hundredths of an inch; in pixels when saved)
        /// </summary>
        public float Width { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the PrintPage object, with the specified printPage width and fragments
        /// </summary>
		public PrintPage(float width, params IPrintPageFragment[] fragments)
		{
            Width = width;
			// The fragment list is copied, so later changes to the passed array do not affect the
			// page.
			Fragments = new List<IPrintPageFragment>(fragments);
            // On unsupported platforms no print handler is attached and Print returns false before
            // using the document.
            if (!PrintingInformation.CanPerformPrintingOperation)
                return;
            document.PrintPage += document_PrintPage;
		}
        #endregion

        #region Event Handlers
        private void document_PrintPage(object sender, PrintPageEventArgs e)
        {
            float pageHeight = 0;
            // Width is in hundredths of an inch, the printer's Display unit; drawn in points, the
            // same layout prints whole on Mono, which mixes the two units in Display.
            e.Graphics.PageUnit = GraphicsUnit.Point;
            for (int i = 0; i < Fragments.Count; i++)
            {
                // Everything goes on one printed page; HasMorePages is never set.
                pageHeight += Fragments[i].Draw(e.Graphics, pageHeight, Width * 72 / 100);
            }
            e.Graphics.Save();
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Pages are made and printed one at a time: on Mono the printer list that a new document
        /// loads, and the print queue, are not safe for several threads at once.
        /// </summary>
        private static readonly object Printing = new object();
        private PrintDocument document = NewDocument();

        private static PrintDocument NewDocument()
        {
            lock (Printing)
                return new PrintDocument();
        }
        #endregion
    }
}
