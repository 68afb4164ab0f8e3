/*
 * Holds seven shared StringFormat instances. The static constructor builds each one once with its
 * alignment, hotkey, trimming and flag settings, and static properties hand them out. A getter
 * returns the same object every time, so a caller that changes a returned format changes text
 * layout for every other caller. A setter replaces the instance for the whole application. All
 * seven measure trailing spaces, so measured widths include spaces at the end of a string.
 */
using System.Drawing;
using System.Drawing.Text;

namespace Albeno.Pos.UI.Graphics
{
	/// <summary>
	///   Predefined instances of the <tt>StringFormat</tt> class 
	/// </summary>
	/// <remarks>
	///   These instances are global, that is, for the whole application.
	/// </remarks>
	internal class Formats
	{
        private static StringFormat center              = new StringFormat();
        private static StringFormat centerEllipsisWrap  = new StringFormat();
        private static StringFormat topLeftEllipsisWrap = new StringFormat();
        private static StringFormat leftEllipsisWrap    = new StringFormat();
        private static StringFormat rightEllipsisWrap   = new StringFormat();
        private static StringFormat right               = new StringFormat();
        private static StringFormat bottomLeftEllipsisWrap = new StringFormat();

	    /// <summary>
	    /// Runs once, before the first use of any member of the class, so the properties never hand
	    /// out a format that still has default settings.
	    /// </summary>
	    static Formats() 
	    {
		   center.Alignment     = StringAlignment.Center;
		   center.LineAlignment = StringAlignment.Center;
		   center.HotkeyPrefix  = HotkeyPrefix.None;
		   center.Trimming      = StringTrimming.None;
		   // NoWrap keeps the text on one line, and with Trimming None an overflow gets no
		   // ellipsis. LineLimit draws only whole lines, so a line taller than the layout
		   // rectangle is left out rather than drawn in part.
		   center.FormatFlags   = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.LineLimit;
		
           centerEllipsisWrap.Alignment     = StringAlignment.Center;
           centerEllipsisWrap.LineAlignment = StringAlignment.Center;
           centerEllipsisWrap.HotkeyPrefix  = HotkeyPrefix.None;
           centerEllipsisWrap.Trimming      = StringTrimming.EllipsisCharacter;
           // Without NoWrap the text wraps onto several lines, and EllipsisCharacter ends trimmed
           // text with an ellipsis. LineLimit drops a last line that would be cut vertically,
           // while NoClip lets glyphs extend past the layout rectangle.
           centerEllipsisWrap.FormatFlags   = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.LineLimit | StringFormatFlags.NoClip;
		
           topLeftEllipsisWrap.Alignment     = StringAlignment.Near;
           topLeftEllipsisWrap.LineAlignment = StringAlignment.Near;
           topLeftEllipsisWrap.HotkeyPrefix  = HotkeyPrefix.None;
           topLeftEllipsisWrap.Trimming      = StringTrimming.EllipsisCharacter;
           // Near on both axes anchors the text at the top-left corner. There is no LineLimit
           // here, so a partly fitting last line is still drawn and, with NoClip, can run below
           // the rectangle.
           topLeftEllipsisWrap.FormatFlags   = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
				
           leftEllipsisWrap.Alignment     = StringAlignment.Near;
           leftEllipsisWrap.LineAlignment = StringAlignment.Center;
           leftEllipsisWrap.HotkeyPrefix  = HotkeyPrefix.None;
           leftEllipsisWrap.Trimming      = StringTrimming.EllipsisCharacter;
           leftEllipsisWrap.FormatFlags   = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
				
           rightEllipsisWrap.Alignment     = StringAlignment.Far;
           rightEllipsisWrap.LineAlignment = StringAlignment.Center;
           rightEllipsisWrap.HotkeyPrefix  = HotkeyPrefix.None;
           rightEllipsisWrap.Trimming      = StringTrimming.EllipsisCharacter;
           // Matches leftEllipsisWrap except for the Far horizontal alignment, which
           // right-justifies each line.
           rightEllipsisWrap.FormatFlags   = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
								
           right.Alignment     = StringAlignment.Far;
           right.LineAlignment = StringAlignment.Center;
           right.HotkeyPrefix  = HotkeyPrefix.None;
           right.Trimming      = StringTrimming.None;
           // Uses the same flags as center plus NoClip, so single-line right-aligned text that is
           // too wide runs past the rectangle instead of being cut.
           right.FormatFlags   = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.LineLimit | StringFormatFlags.NoClip;
								
           bottomLeftEllipsisWrap.Alignment     = StringAlignment.Near;
           bottomLeftEllipsisWrap.LineAlignment = StringAlignment.Far;
           // Hide differs from the None used by the other six formats. For example, "Save &All" is
           // drawn as "Save All" here, but the others draw "Save &All" literally.
           bottomLeftEllipsisWrap.HotkeyPrefix  = HotkeyPrefix.Hide;
           bottomLeftEllipsisWrap.Trimming      = StringTrimming.EllipsisCharacter;
           bottomLeftEllipsisWrap.FormatFlags   = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
        }
		
		/// <summary>
		/// The setter stores whatever it is given, including null, and every later reader gets that
		/// value.
		/// </summary>
		public static StringFormat BottomLeftEllipsisWrap 
		{
			get {
				return bottomLeftEllipsisWrap;
			}
			set {
				bottomLeftEllipsisWrap  = value;
			}
		}

		public static StringFormat Center 
		{
		    get { return center; }
		    set { center            = value; }
		}

	    public static StringFormat CenterEllipsisWrap 
        {
		    get { return centerEllipsisWrap; }
		    set { centerEllipsisWrap        = value; }
		}

	    public static StringFormat TopLeftEllipsisWrap
	    {
		    get { return topLeftEllipsisWrap; }
		    set { topLeftEllipsisWrap = value; }
		}

	    public static StringFormat LeftEllipsisWrap 
        {
		    get { return leftEllipsisWrap; }
		    set { leftEllipsisWrap        = value; }
		}

	    public static StringFormat RightEllipsisWrap
	    {
		    get { return rightEllipsisWrap; }
		    set { rightEllipsisWrap = value; }
		}

	    public static StringFormat Right
	    {
		    get { return right; }
		    set { right = value; }
		}
	}
}
