/*
 * Splits a request path at '/' into a base path and a last parameter segment. For log pages it
 * also reads a level, a date and a from/to time out of that segment, which UIHelper uses to fill
 * and preselect the log filter form.
 */
using System;

namespace Albeno.HTMLGenerator
{
    public class URLparser 
    {
        public string originalURL { get; set; } = "";
        public string URLpath { get; set; } = "";
		public TipParamtara TIP_PARAMETARA = TipParamtara.BezParametara;
		
		public DateTime d1Param { get; set; } = DateTime.Now;
        public string levelParam { get; set; } = "";
        public int satiod { get; set; } = 0;
        public int minutiod { get; set; } = 0;
        public int satido { get; set; } = 0;
        public int minutido { get; set; } = 0;

        public URLparser() { }

        /// <summary>
        /// "/Log/init" splits into "", "Log" and "init", giving URLpath "/Log/" and parameters
        /// "init". The type becomes Log because a segment before the last one is "Log" or
        /// "LogExport".
        /// </summary>
        public URLparser(string URLentry) : this()
        {
            originalURL = URLentry;

            string parametri = "";
            string[] podniz = URLentry.Split('/');

            if (podniz.Length > 1)
            {
                URLpath = "";
                for (int i = 0; i < (podniz.Length - 1); i++)
                {
					if (podniz[i] == "Log" || podniz[i] == "LogExport")
						TIP_PARAMETARA = TipParamtara.Log;

					URLpath = URLpath + podniz[i] + "/";
                }

                parametri = podniz[podniz.Length - 1];
			}
            else
            {
                // A path without '/' becomes URLpath as a whole, with no parameters.
                URLpath = URLentry;                
            }

			if (TIP_PARAMETARA == TipParamtara.Log)
			{
				// Destrukcija paramtera iz stringa
				if (parametri == "init")
				{
					levelParam = "ALL";

					d1Param = DateTime.Now.Date;
					satiod = 0;
					minutiod = 0;
					satido = 23;
					minutido = 59;
				}
				else
				{
					// Anything other than "init" must have six '~' parts: level, yyyy-MM-dd, from
					// hour, from minute, to hour, to minute. Any other count returns with the
					// defaults kept: empty level, current time and zeros. Each part is parsed on
					// its own, so a part that fails keeps its previous value.
					string[] parametar_stringovi = parametri.Split('~');
					if (parametar_stringovi.Length != 6) //u slicaju greske izlazi. Odnosno URL komanda bude ignorisana
						return;

					levelParam = parametar_stringovi[0];

					try { d1Param = new DateTime(Convert.ToInt32(parametar_stringovi[1].Substring(0, 4)), Convert.ToInt32(parametar_stringovi[1].Substring(5, 2)), Convert.ToInt32(parametar_stringovi[1].Substring(8, 2))); } catch { }

					try { satiod = Convert.ToInt32(parametar_stringovi[2]); } catch { }
					try { minutiod = Convert.ToInt32(parametar_stringovi[3]); } catch { }
					
					try { satido = Convert.ToInt32(parametar_stringovi[4]); } catch { }
					try { minutido = Convert.ToInt32(parametar_stringovi[5]); } catch { } 
				}
			}
		}

	}

	public enum TipParamtara
	{
		BezParametara,
		Log
	}

}
