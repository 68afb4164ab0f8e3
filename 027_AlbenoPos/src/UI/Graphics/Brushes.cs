/*
 * Shared solid brushes, one per palette entry, built once from Colors when the class is first
 * used, so painting code reuses them rather than creating new brushes. They live for the whole
 * program and are shared, so disposing or replacing one affects every user.
 */
using System.Drawing;

namespace Albeno.Pos.UI.Graphics
{
	internal class Brushes
	{
		public static SolidBrush Black = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.Black);
		
		public static SolidBrush Blue = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.Blue);
		
		public static SolidBrush Gray = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.Gray);
		
		public static SolidBrush GrayLight = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.GrayLight);
		
		public static SolidBrush GrayDark = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.GrayDark);
		
		public static SolidBrush GrayDarker = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.GrayDarker);
		
		public static SolidBrush Green = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.Green);
		
		public static SolidBrush GreenLight = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.GreenLight);
		
		public static SolidBrush GreenReal = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.GreenReal);
		
		public static SolidBrush Khaki = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.Khaki);
		
		public static SolidBrush KhakiLight = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.KhakiLight);
		
		public static SolidBrush Orange = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.Orange);
		
		public static SolidBrush OrangeLight = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.OrangeLight);
		
		public static SolidBrush Red = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.Red);
		
		public static SolidBrush White = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.White);
		
		public static SolidBrush Yellow = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.Yellow);
		
		/// <summary>
		/// Built from Colors.GreenLight, which holds (175, 79, 75).
		/// </summary>
		public static SolidBrush LightRed = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.GreenLight);
		
		/// <summary>
		/// The only brush built from a literal colour, not from a Colors field.
		/// </summary>
		public static SolidBrush LightGreen = new SolidBrush(Color.FromArgb(5, 247, 97));
		
		/// <summary>
		/// Built from Colors.BlueLight (15, 141, 245).
		/// </summary>
		public static SolidBrush LightBlue = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.BlueLight);
		
		public static SolidBrush GrayLite = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.GrayLite);
		
		public static SolidBrush BlueCustom = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.BlueCustom);
		
		public static SolidBrush LightYellow = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.LightYellow);
		
		public static SolidBrush PaleBlack = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.PaleBlack);
		
		public static SolidBrush SkyBlue = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.SkyBlue);
		
		public static SolidBrush LightSkyGreen = new SolidBrush(Albeno.Pos.UI.Graphics.Colors.LightSkyGreen);
	}
}
