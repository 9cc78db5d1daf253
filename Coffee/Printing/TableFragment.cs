/*
 * Lays out and renders a text table as one fragment of a print page. Measure and Draw each rebuild
 * the same column widths from the current columns, rows and per-column settings. They start from
 * the natural width of the widest text in each column, then either spread spare width evenly or
 * shrink wrapping and ellipsis columns toward their header widths. Measure turns those widths into
 * a height estimate, while Draw renders the header, rows and optional borders from y downward and
 * returns the height it used. The setters only store arrays, so they can be called in any order
 * before drawing.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace Coffee.Printing
{
    /// <summary>
    /// Represents a table that can be printed
    /// </summary>
	public class TableFragment : IPrintPageFragment
	{
		#region Public Methods
		/// <summary>
		/// Sets the columns in this table
		/// </summary>
		public void SetColumns(params string[] cols)
		{
			// The header texts fix the column count. Row cells beyond this count are never
			// measured or drawn, and an empty array makes Measure and Draw return 0.
			columns = cols;
		}
		/// <summary>
		/// Adds a row to the body of this table
		/// </summary>
		public void AddRow(params string[] cols)
		{
			// Rows may be shorter than the column list: measuring or drawing a row stops at its
			// first missing cell, leaving later columns blank.
			rows.Add(cols);
		}
		/// <summary>
		/// Sets whether each column wraps its contents
		/// </summary>
		public void SetWraps(params bool[] cols)
		{
			colwraps = cols;
		}
		/// <summary>
		/// Sets whether each column cuts off its contents with an ellipse
		/// </summary>
		public void SetEllipsis(params bool[] cols)
		{
			colEllipsis = cols;
		}
		/// <summary>
		/// Sets the font each column used when printing its contents
		/// </summary>
		public void SetFonts(params Font[] cols)
		{
			colFonts = cols;
		}
		/// <summary>
		/// Sets the string alignment of each column
		/// </summary>
		public void SetAligns(params StringAlignment[] cols)
		{
			colAligns = cols;
		}
		/// <summary>
		/// Clears all data from this table
		/// </summary>
		public void Clear()
		{
			// Per-column settings go back to empty arrays so every column falls back to its
			// defaults; HeaderFont, BodyFont, CellSpacing and the border flags are kept.
			columns = new string[0];
			colwraps = new bool[0];
			colFonts = new Font[0];
			colEllipsis = new bool[0];
			colAligns = new StringAlignment[0];
			rows.Clear();
		}
		/// <summary>
		/// Indicates whether the given column wraps its contents
		/// </summary>
		public bool CanWrap(int colIndex)
		{
			// A column with no setting wraps by default, unlike CanEllipsis, which defaults to
			// false; so a column without flags can still be shrunk when the table is too wide.
			if (colwraps.Length <= colIndex || colIndex < 0)
				return true;
			return colwraps[colIndex];
		}
		#endregion
		#region Public Properties
		/// <summary>
		/// The number of points to space out each cell by
		/// </summary>
		public float CellSpacing { get; set; }
		/// <summary>
		/// The font to use when printing the table header
		/// </summary>
		public Font HeaderFont { get; set; }
		/// <summary>
		/// The font to use when printing the table body (unless otherwise specified)
		/// </summary>
		public Font BodyFont { get; set; }
		/// <summary>
		/// Indicates whether the table's header should have a line drawn below it
		/// </summary>
		public bool DrawHeaderBorder { get; set; }
		/// <summary>
		/// Indicates whether the table's body should have a line drawn on each of its sides
		/// </summary>
		public bool DrawBodyBorder { get; set; }
		#endregion
		#region Constructors
		/// <summary>
		/// Initializes a new TableFragment object
		/// </summary>
		public TableFragment()
		{
			// Empty per-column arrays make every index lookup fall through to its default rather
			// than throw.
			columns = new string[0];
			colwraps = new bool[0];
			colEllipsis = new bool[0];
			colAligns = new StringAlignment[0];
			colFonts = new Font[0];
			rows = new List<string[]>();
			HeaderFont = new Font("Arial", 7f, FontStyle.Bold);
			BodyFont = new Font("Arial", 7f);
		}
		#endregion
		#region IPrintPageFragment Members
		/// <summary>
		/// Measures the total height of the table when drawn
		/// </summary>
		public float Measure(Graphics g, float tableWidth)
		{
			if (columns.Length == 0)
				return 0;
			// widths holds the working width of each column, and minWidths holds its header width,
			// the floor below which shrinking never goes.
			float[] widths = new float[columns.Length];
			float[] minWidths = new float[columns.Length];
			float totalWidth = 0, maxHeight = 0, rowHeight;
			Font f = null;
			for (int col = 0; col < columns.Length; col++)
			{
				f = HeaderFont == null ? DefaultHeaderFont : HeaderFont;
				minWidths[col] = widths[col] = g.MeasureString(columns[col], f).Width;
				for (int row = 0; row < rows.Count; row++)
				{
					if (rows[row].Length > col)
					{
						// A column's body font is its colFonts entry, or DefaultBodyFont when that
						// entry is missing or null.
						f = colFonts.Length > col ? colFonts[col] == null ? DefaultBodyFont : colFonts[col] : DefaultBodyFont;
						widths[col] = Math.Max(widths[col], g.MeasureString(rows[row][col], f).Width);
					}
				}
				totalWidth += widths[col] + CellSpacing;
			}
			// Spacing sits only between columns, so the extra spacing added after the last column
			// is removed.
			totalWidth -= CellSpacing;
			// Example: a table width of 300 with natural widths 80 and 100 and spacing 10 gives a
			// total of 190; each column gains 55, giving 135 + 10 + 155 = 300.
			if (totalWidth < tableWidth)
			{
				for (int i = 0; i < widths.Length; i++)
					widths[i] += (tableWidth - totalWidth) / widths.Length;
			}
			else
			{
				// numWrappable counts the columns that may shrink: wrapping or ellipsis columns
				// that are still wider than their header.
				int numWrappable = 0;
				for (int i = 0; i < widths.Length; i++)
				{
					if (CanWrap(i) || CanEllipsis(i))
					{
						if (widths[i] > minWidths[i])
							numWrappable++;
					}
				}
				for (int i = 0; i < widths.Length; i++)
				{
					if (CanWrap(i) || CanEllipsis(i))
					{
						if (widths[i] > minWidths[i])
						{
							// Example: the excess is 60, column A is at 100 with a header of 90,
							// and column B is at 150 with a header of 40. The share is 30, so A
							// would drop to 70; it is clamped at 90 after giving 10, the total
							// falls by 10, and the rescan skips A and takes the remaining 50 from
							// B.
							float share = (totalWidth - tableWidth) / numWrappable;
							widths[i] -= share;
							if (widths[i] < minWidths[i])
							{
								// widths[i] + share is the width before this shrink, so the total
								// drops only by what the column really gave up.
								totalWidth -= widths[i] + share - minWidths[i];
								numWrappable--;
								widths[i] = minWidths[i];
								if (numWrappable == 0)
									break;
								// Earlier shrinks are undone and the rescan starts again at
								// column 0.
								for (int j = 0; j < i; j++)
									if ((CanWrap(j) || CanEllipsis(j)) && widths[j] > minWidths[j])
										widths[j] += share;
								i = -1;
							}
						}
					}
				}
			}
			f = HeaderFont == null ? DefaultHeaderFont : HeaderFont;
			// The header is one line of the header font; a header border adds room for two lines
			// and the spacing around them.
			maxHeight = f.GetHeight(g) + CellSpacing;
			if (DrawHeaderBorder)
				maxHeight += 4 + CellSpacing + CellSpacing;
			for (int row = 0; row < rows.Count; row++)
			{
				rowHeight = 0;
				for (int col = 0; col < widths.Length; col++)
				{
					f = colFonts.Length > col ? colFonts[col] == null ? DefaultBodyFont : colFonts[col] : DefaultBodyFont;
					if (rows[row].Length <= col)
						break;
					// Ellipsis cells are measured as one unbroken line, wrapping cells at the
					// column width, and all other cells at their natural single-line height.
					if (CanEllipsis(col))
						rowHeight = Math.Max(rowHeight, g.MeasureString(rows[row][col], f).Height);
					else if (CanWrap(col))
						rowHeight = Math.Max(rowHeight, g.MeasureString(rows[row][col], f, (int)widths[col]).Height);
					else
						rowHeight = Math.Max(rowHeight, g.MeasureString(rows[row][col], f).Height);
				}
				// A row is as tall as its tallest cell plus spacing.
				maxHeight += rowHeight + CellSpacing;
			}
			if (DrawBodyBorder)
				maxHeight += 2 + CellSpacing;
			return maxHeight;
		}
		/// <summary>
		/// Draws this fragment onto the given Graphics reference
		/// </summary>
		public float Draw(Graphics g, float y, float tableWidth)
		{
			if (columns.Length == 0)
				return 0;
			float[] widths = new float[columns.Length];
			float[] minWidths = new float[columns.Length];
			float totalWidth = 0, maxHeight = 0, rowHeight;
			Font f = null;
			for (int col = 0; col < columns.Length; col++)
			{
				f = HeaderFont == null ? DefaultHeaderFont : HeaderFont;
				minWidths[col] = widths[col] = g.MeasureString(columns[col], f).Width;
				for (int row = 0; row < rows.Count; row++)
				{
					if (rows[row].Length > col)
					{
						f = colFonts.Length > col ? colFonts[col] == null ? DefaultBodyFont : colFonts[col] : DefaultBodyFont;
						widths[col] = Math.Max(widths[col], g.MeasureString(rows[row][col], f).Width);
					}
				}
				totalWidth += widths[col] + CellSpacing;
			}
			totalWidth -= CellSpacing;
			if (totalWidth < tableWidth)
			{
				for (int i = 0; i < widths.Length; i++)
					widths[i] += (tableWidth - totalWidth) / widths.Length;
			}
			else
			{
				int numWrappable = 0;
				for (int i = 0; i < widths.Length; i++)
				{
					if (CanWrap(i) || CanEllipsis(i))
					{
						if (widths[i] > minWidths[i])
							numWrappable++;
					}
				}
				for (int i = 0; i < widths.Length; i++)
				{
					if (CanWrap(i) || CanEllipsis(i))
					{
						if (widths[i] > minWidths[i])
						{
							float share = (totalWidth - tableWidth) / numWrappable;
							widths[i] -= share;
							if (widths[i] < minWidths[i])
							{
								totalWidth -= widths[i] + share - minWidths[i];
								numWrappable--;
								widths[i] = minWidths[i];
								if (numWrappable == 0)
									break;
								for (int j = 0; j < i; j++)
									if ((CanWrap(j) || CanEllipsis(j)) && widths[j] > minWidths[j])
										widths[j] += share;
								i = -1;
							}
						}
					}
				}
			}
			// With a header border, one line is drawn above the header and another below it, each
			// followed by 1 + CellSpacing of space.
			if (DrawHeaderBorder)
			{
				g.DrawLine(new Pen(Color.Black), 0, y, tableWidth, y);
				y += (1 + CellSpacing);
			}
			f = HeaderFont == null ? DefaultHeaderFont : HeaderFont;
			float xOffset = 0;
			for (int col = 0; col < columns.Length; col++)
			{
				// Header cells use the single-line Draw, so long header text is clipped to one
				// line rather than wrapped.
				maxHeight = Math.Max(maxHeight, Draw(g, columns[col], f, xOffset, y, widths[col], colAligns.Length > col ? colAligns[col] : StringAlignment.Near));
				xOffset += widths[col] + CellSpacing;
			}
			maxHeight += CellSpacing;
			y += maxHeight;
			if (DrawHeaderBorder)
			{
				g.DrawLine(new Pen(Color.Black), 0, y, tableWidth, y);
				y += (1 + CellSpacing);
				// maxHeight counts both border lines and their spacing, so the returned height and
				// the body border's vertical lines cover the header as well.
				maxHeight += 2 + CellSpacing + CellSpacing;
			}
			for (int row = 0; row < rows.Count; row++)
			{
				rowHeight = 0;
				xOffset = 0;
				for (int col = 0; col < widths.Length; col++)
				{
					f = colFonts.Length > col ? colFonts[col] == null ? DefaultBodyFont : colFonts[col] : DefaultBodyFont;
					if (rows[row].Length <= col)
						break;
					if (CanEllipsis(col))
						rowHeight = Math.Max(rowHeight, DrawEllipsis(g, rows[row][col], f, xOffset, y, widths[col], colAligns.Length > col ? colAligns[col] : StringAlignment.Near));
					else if (CanWrap(col))
						rowHeight = Math.Max(rowHeight, DrawWrap(g, rows[row][col], f, xOffset, y, widths[col], colAligns.Length > col ? colAligns[col] : StringAlignment.Near));
					else
						rowHeight = Math.Max(rowHeight, Draw(g, rows[row][col], f, xOffset, y, widths[col], colAligns.Length > col ? colAligns[col] : StringAlignment.Near));
					xOffset += widths[col] + CellSpacing;
				}
				// maxHeight and y advance together, so y - maxHeight stays at the table's top,
				// which the body border uses.
				maxHeight += rowHeight + CellSpacing;
				y += rowHeight + CellSpacing;
			}
			if (DrawBodyBorder)
			{
				xOffset = 0;
				for (int i = 0; i < widths.Length - 1; i++)
				{
					xOffset += widths[i] + CellSpacing;
					// Separators sit midway in the spacing between adjacent columns, and none is
					// drawn after the last column. A bottom line closes the body.
					g.DrawLine(new Pen(Color.Black), xOffset - CellSpacing/2, y - maxHeight, xOffset - CellSpacing/2, y);
				}
				g.DrawLine(new Pen(Color.Black), 0, y, tableWidth, y);
				maxHeight += 1 + CellSpacing;
			}
			return maxHeight;
		}
		#endregion
		#region Private Utilities
		private bool CanEllipsis(int colIndex)
		{
			if (colEllipsis.Length <= colIndex || colIndex < 0)
				return false;
			return colEllipsis[colIndex];
		}
		/// <summary>
		/// Shortens the text one character at a time until it fits on one line at the column width.
		/// If anything was cut and more than three characters remain, the last three become "...".
		/// The cell is always one line tall.
		/// </summary>
		private float DrawEllipsis(Graphics g, string text, Font font, float x, float y, float width, StringAlignment align)
		{
			StringFormat strFmt = new StringFormat();
			strFmt.Alignment = align;
			float lineHeight = g.MeasureString(text, font).Height;
			SizeF textBounds = g.MeasureString(text, font, (int)width);
			bool overflow = false;
			while (textBounds.Height > lineHeight)
			{
				text = text.Substring(0, text.Length - 1);
				textBounds = g.MeasureString(text, font, (int)width);
				overflow = true;
			}
			if (overflow && text.Length > 3)
				text = text.Substring(0, text.Length - 3) + "...";
			g.DrawString(text, font, new SolidBrush(Color.Black), new RectangleF(x, y, width, lineHeight), strFmt);
			return lineHeight;
		}
		private float DrawWrap(Graphics g, string text, Font font, float x, float y, float width, StringAlignment align)
		{
			StringFormat strFmt = new StringFormat();
			strFmt.Alignment = align;
			// The rectangle is the measured wrapped size, so the returned height is the space the
			// text actually takes at this width.
			SizeF textBounds = g.MeasureString(text, font, (int)Math.Round(width));
			g.DrawString(text, font, new SolidBrush(Color.Black), new RectangleF(x, y, textBounds.Width, textBounds.Height), strFmt);
			return textBounds.Height;
		}
		/// <summary>
		/// Draws a single-line cell whose box is one font line high, so text that does not fit is
		/// clipped; returns that line height.
		/// </summary>
		private float Draw(Graphics g, string text, Font font, float x, float y, float width, StringAlignment align)
		{
			StringFormat strFmt = new StringFormat();
			strFmt.Alignment = align;
			float h = font.GetHeight(g);
			g.DrawString(text, font, new SolidBrush(Color.Black), new RectangleF(x, y, width, h), strFmt);
			return h;
		}
		#endregion
		#region Private Members
		private string[] columns;
		private List<string[]> rows;
		private bool[] colwraps;
		private bool[] colEllipsis;
		private StringAlignment[] colAligns;
		private Font[] colFonts;
		/// <summary>
		/// These defaults are used when HeaderFont is null or a column has no font entry.
		/// </summary>
		private static Font DefaultHeaderFont = new Font("Arial", 7f, FontStyle.Bold);
		private static Font DefaultBodyFont = new Font("Arial", 7f);
		#endregion
	}
}
