using System.Drawing;

namespace Albeno.Pos.UI.Graphics
{
	/// <summary>
	///   Predefined instances of the <tt>Pen</tt> class 
	/// </summary>
	/// <remarks>
	///   These instances are global, that is, for the whole application.
	/// </remarks>
	internal class Pens 
	{
        /// <summary>
        /// These pens are shared across the application, so callers must not dispose them or change
        /// their width or colour.
        /// </summary>
        public static Pen GrayDark = new Pen(Colors.GrayDark);
        public static Pen Red = new Pen(Colors.Red);
		public static Pen DimGray = new Pen(Color.FromArgb(65,65,65));
        public static Pen DimGray3 = new Pen(Color.FromArgb(65, 65, 65), 3.0F);
	}
}
