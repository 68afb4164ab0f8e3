using System;

namespace Albeno.Systems.Configurations
{
	/// <summary>
	/// Pomoć za vrednosti iz appSettings dela konfiguracionog fajla.
	/// </summary>
	public class AppSettingsHelper
	{
		/// <summary>
		/// Konekcioni string u kome je server (Data Source ili Server) zamenjen datim; ostali delovi ostaju kako su napisani.
		/// Ako server nije naveden, dodaje se na početak.
		/// </summary>
		public static string FormirajKonekcioniStringZaServer(string server, string konekcioniString)
		{
			string[] delovi = konekcioniString.Split(';');
			for (int i = 0; i < delovi.Length; i++)
			{
				string naziv = delovi[i].Split('=')[0].Trim().ToLower();
				if (naziv == "data source" || naziv == "server")
				{
					delovi[i] = delovi[i].Substring(0, delovi[i].IndexOf('=') + 1) + server;
					return string.Join(";", delovi);
				}
			}
			return "Data Source=" + server + ";" + konekcioniString;
		}
	}
}
