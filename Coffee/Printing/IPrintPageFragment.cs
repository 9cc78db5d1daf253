using System.Drawing;

namespace Coffee.Printing
{
	/// <summary>
	/// Interface representing a printable fragment of a print page
	/// </summary>
	public interface IPrintPageFragment
	{
		/// <summary>
		/// Draws this fragment onto the given Graphics reference
		/// </summary>
		float Draw(Graphics g, float offset, float pageWidth);
		/// <summary>
		/// Returns the height taken up by this fragment
		/// </summary>
		float Measure(Graphics g, float pageWidth);
	}
}
