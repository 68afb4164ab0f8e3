/*
 * Holds the UI palette as opaque RGB colours, since three-argument FromArgb sets alpha to 255.
 * Brushes builds its brushes from these values. The values, not the names, give the hue.
 */
using System.Drawing;

namespace Albeno.Pos.UI.Graphics
{
	internal class Colors
	{
		/// <summary>
		/// A near-black, not pure black.
		/// </summary>
		public static Color Black = System.Drawing.Color.FromArgb(39, 39, 39);
		
		/// <summary>
		/// Holds the same value as GrayDarker, so changing one leaves the other as it is.
		/// </summary>
		public static Color Blue = System.Drawing.Color.FromArgb(75, 60, 60);
		
		public static Color Gray = System.Drawing.Color.FromArgb(184, 181, 169);
		
		public static Color GrayDark = System.Drawing.Color.FromArgb(138, 136, 130);
		
		public static Color GrayDarker = System.Drawing.Color.FromArgb(75, 60, 60);
		
		/// <summary>
		/// The same value the Wpos labels use as their background.
		/// </summary>
		public static Color GrayLight = System.Drawing.Color.FromArgb(195, 194, 184);
		
		/// <summary>
		/// Green and GreenLight hold dark and lighter reds, while GreenReal holds the green.
		/// </summary>
		public static Color Green = System.Drawing.Color.FromArgb(107, 28, 28);
		
		public static Color GreenLight = System.Drawing.Color.FromArgb(175, 79, 75);
		
		public static Color GreenReal = System.Drawing.Color.FromArgb(40, 150, 40);
		
		public static Color Khaki = System.Drawing.Color.FromArgb(224, 220, 204);
		
		/// <summary>
		/// Pure white, whereas White below is a slightly warm off-white.
		/// </summary>
		public static Color KhakiLight = System.Drawing.Color.FromArgb(255, 255, 255);
		
		public static Color Orange = System.Drawing.Color.FromArgb(255, 198, 107);
		
		public static Color OrangeLight = System.Drawing.Color.FromArgb(255, 237, 217);
		
		public static Color Red = System.Drawing.Color.FromArgb(150, 40, 40);
		
		public static Color White = System.Drawing.Color.FromArgb(253, 252, 250);
		
		public static Color Yellow = System.Drawing.Color.FromArgb(255, 255, 100);
		
		public static Color BlueLight = System.Drawing.Color.FromArgb(15, 141, 245);
		
		public static Color GrayLite = System.Drawing.Color.FromArgb(90, 115, 119);
		
		public static Color BlueCustom = System.Drawing.Color.FromArgb(89, 174, 235);
		
		public static Color LightYellow = System.Drawing.Color.FromArgb(255, 255, 190);
		
		public static Color PaleBlack = System.Drawing.Color.FromArgb(80, 80, 80);
		
		/// <summary>
		/// Both SkyBlue and LightSkyGreen are bright greens that differ only in the blue channel:
		/// 160 against 100.
		/// </summary>
		public static Color SkyBlue = System.Drawing.Color.FromArgb(80, 249, 160);
		
		public static Color LightSkyGreen = System.Drawing.Color.FromArgb(80, 249, 100);
	}
}
