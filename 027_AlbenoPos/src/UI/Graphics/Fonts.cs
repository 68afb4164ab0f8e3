using System.Drawing;

namespace Albeno.Pos.UI.Graphics
{
	/// <summary>
	///   Predefined instances of the <tt>Font</tt> class (Tahoma, central european charset, as
	///   the designer files set it).
	/// </summary>
	/// <remarks>
	///   These instances are global, that is, for the whole application.
	/// </remarks>
	internal class Fonts
	{
		public static Font Regular7 = new Font("Tahoma", 6.75F, FontStyle.Regular, GraphicsUnit.Point, 238);
		public static Font Regular8 = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 238);
		public static Font Regular14 = new Font("Tahoma", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 238);
		public static Font Regular18 = new Font("Tahoma", 18F, FontStyle.Regular, GraphicsUnit.Point, 238);
		public static Font Bold8 = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 238);
		public static Font Bold8Under = new Font("Tahoma", 8.25F, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, 238);
		public static Font Bold8Striked = new Font("Tahoma", 8.25F, FontStyle.Bold | FontStyle.Strikeout, GraphicsUnit.Point, 238);
		public static Font Bold10 = new Font("Tahoma", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 238);
		public static Font Bold12 = new Font("Tahoma", 12F, FontStyle.Bold, GraphicsUnit.Point, 238);
		public static Font Bold14 = new Font("Tahoma", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 238);
		public static Font Bold18 = new Font("Tahoma", 18F, FontStyle.Bold, GraphicsUnit.Point, 238);
		public static Font Bold18Under = new Font("Tahoma", 18F, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, 238);
		public static Font Bold24 = new Font("Tahoma", 24F, FontStyle.Bold, GraphicsUnit.Point, 238);
		public static Font Bold27 = new Font("Tahoma", 27.75F, FontStyle.Bold, GraphicsUnit.Point, 238);
		public static Font Bold48 = new Font("Tahoma", 48F, FontStyle.Bold, GraphicsUnit.Point, 238);
	}
}
