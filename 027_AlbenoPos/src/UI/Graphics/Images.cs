/*
 * Loads six bitmaps from resources embedded in the executing assembly and exposes them as public
 * static fields shared by the whole application. The static constructor runs before the first
 * field is read, so each field is filled by then. If a named resource is absent, the stream is
 * null and constructing the Bitmap throws, so the type fails to initialize.
 */
using System.Drawing;
using System.Reflection;

namespace Albeno.Pos.UI.Graphics
{
	/// <summary>
	///   Predefined graphic objects. 
	/// </summary>
	/// <remarks>
	///   These instances are global, that is, for the whole application.
	///   </remarks>
	internal class Images 
	{
		public static Image Digits;
		public static Image Albeno;
		public static Image Gratis;
		public static Image Icons;
		public static Image Letters1;
		public static Image Letters2;

	    static Images() 
	    {
		   // GetExecutingAssembly returns the assembly that holds this code, so the images have to
		   // be embedded in that same assembly.
		   Assembly assembly = Assembly.GetExecutingAssembly();
		    Digits		= new Bitmap(assembly.GetManifestResourceStream("Albeno.Pos.UI.Graphics.Digits.bmp"));
		    Albeno		= new Bitmap(assembly.GetManifestResourceStream("Albeno.Pos.UI.Graphics.Albeno.bmp"));
		    Gratis		= new Bitmap(assembly.GetManifestResourceStream("Albeno.Pos.UI.Graphics.Gratis.bmp"));
		    Icons		= new Bitmap(assembly.GetManifestResourceStream("Albeno.Pos.UI.Graphics.Icons.bmp"));
		    Letters1	= new Bitmap(assembly.GetManifestResourceStream("Albeno.Pos.UI.Graphics.Letters1.bmp"));
		    Letters2	= new Bitmap(assembly.GetManifestResourceStream("Albeno.Pos.UI.Graphics.Letters2.bmp"));
		}
	}
}
