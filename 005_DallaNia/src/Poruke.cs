using System.Windows.Forms;
using OpstiPribor;

namespace DallaNia
{
	/// <summary>
	/// Ovo je singleton klasa koja služi za ispis poruka koje informišu 
	/// korisnika i stoga uvek se javljaju u MessageBox-u.
	/// </summary>
	public class Poruke
	{

		/// <summary>
		/// Atribut je static jer je dovoljan i jedan primerak objekta
		/// date klase koji se čuva u datom atributu.
		/// </summary>
		private static Poruke poruke = null;

		/// <summary>
		/// Naslovi poruka koji se koriste
		/// kako bi se u MessageBox-u ispisalo o čemu je reč.
		/// </summary>
		private static string naslovUpozorenje = "";
		private static string naslovObavestenje = "";
		private static string naslovGreske = "";
		/// <summary>
		/// Must be set through setImeJezika before the first getPoruke call, because the titles are
		/// read only once, in the constructor.
		/// </summary>
		private static string imeJezika = "";

		/// <summary>
		/// Once the single instance exists, this no longer changes the titles shown in the dialogs.
		/// </summary>
		public static void setImeJezika(string imeJezika) {
			Poruke.imeJezika = imeJezika;
		}

		/// <summary>
		/// Ovaj konstruktor se poziva iz getPoruke() metode
		/// 
		/// </summary>
		private Poruke()
		{
			// Titles are fetched for the language set at this moment and then kept for the rest of
			// the run.
			SitniceJezikoslovne sitniceJezikoslovne = 
					SitniceJezikoslovne.getSitniceJezikoslovne();
			naslovUpozorenje = sitniceJezikoslovne.upozorenjeStr(imeJezika);
			naslovObavestenje = sitniceJezikoslovne.obavestenjeStr(imeJezika);
			naslovGreske = sitniceJezikoslovne.greskaStr(imeJezika);
		}

		/// <summary>
		/// Kako je patern singleton onda nam treba metoda koja
		/// na svaki poziv jave istu instancu datog objekta.
		/// </summary>
		/// <returns> 
		/// Jednu instancu tipa Poruke.
		/// </returns>
		public static Poruke getPoruke()
		{
			// The object is created on the first request only. Later calls return the same object,
			// with its titles fixed at that time.
			if (poruke == null)
			{
				poruke = new Poruke();
			}
			return poruke;
		}
	
		/// <summary>
		/// Ova metoda ,pomocu prosledjene poruke i podesavanjem 
		/// okvira za poruku, pokazje okvir upozorenja.
		/// 
		/// Ako korisnik se ne slaze sa porukom upozorenja vraca se da je odgovor NE, odnosno
		/// false; U suprotnom vraća se odgovor da je korisnik kliknuo na DA, odnosno true.
		/// </summary>
		/// <param name="poruka">
		/// Sadrzaj ili nalog, odnosno poruka koja se ispisuje u okiru  upozorenja.
		/// </param>
		/// <returns>
		/// Vraca se false ako je korisnik kliknuo na NE, inace true.
		/// </returns>
		public bool Upozorenje(string poruka)
		{
			// Only an explicit No gives false; any other dialog result counts as agreement.
			if(MessageBox.Show(poruka,naslovUpozorenje, 
								MessageBoxButtons.YesNo,
								MessageBoxIcon.Warning) == DialogResult.No)
			{
				return false;
			}
			return true;
		}


		/// <summary>
		/// Ova metoda ispisuje porukuc koja se stavlja u parametar 
		/// u  posebnom okviru za obav0estenje.
		/// </summary>
		/// <param name="poruka">
		/// Sadrzaji tj. poruka za korisnika koja treba da mu se prikaze na 
		/// ekranu da bi bio informisan po pitanju napravljenih radnji.
		/// </param>
		public void Obavestenje(string poruka)
		{
			// The dialog is modal and blocks until the user closes it; nothing is returned.
			MessageBox.Show(poruka,naslovObavestenje,
							MessageBoxButtons.OK,
							MessageBoxIcon.Information);
	
		}

		/// <summary>
		/// Ova metoda ispisuje poruku greske u posebnom 
		/// okviru za gresku.
		/// </summary>
		/// <param name="poruka">
		/// Odnosi se na poruku za koju je potrebno prikazati u okviru
		/// greske.Koristimo u slucajevima kada je nemoguce izvrsiti neke radnje ili 
		/// se u procesu desila neka greska za koju je neophodno da se obavesti korisnik.
		/// </param>
		public void Greska(string poruka)
		{
			MessageBox.Show(poruka,
							naslovGreske,
							MessageBoxButtons.OK,MessageBoxIcon.Error);
		}


	}
}
