namespace Albeno.Pos.Devices
{
    using Albeno.Pos.Formats;
    using System;

    // The printer drivers' factory of Fiscals and its length check that tells the TmSrb printer from the
    // others, apart from Fiscals.cs: they name the fiscal printer drivers, so they join the build with the
    // device layer.
    partial class Fiscals
    {
        /// <summary>
        /// Proverava da li je dužina iznosa formatiranog sa dve decimale manja od threshold.
        /// </summary>
        /// <param name="fiscal">Tip fiskalnog štampača.</param>
        /// <param name="count">Iznos koji se proverava.</param>
        /// <param name="threshold">Granica dužine iznosa.</param>
        /// <returns>Da li je iznos u formatu.</returns>
        public static bool CountFiscalsCheck(IFiscal fiscal, decimal count, int threshold)
        {
            // TmSrb printers skip the length limit entirely.
            if (fiscal is TmSrb)
            {
                return true;
            }

            // Length includes group separators and the two decimals, e.g. 1234.5 gives "1,234.50"
            // of length 8, which passes only with a threshold above 8.
            if (CountN2(count).Length < threshold)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps a printer id, ignoring case, to its driver; a null or unknown id gives null, so
        /// callers must check.
        /// </summary>
        public static IFiscal Get(string id, IPrinterErrorFlagCheck fiscalFlagCheck, IFiscalInitializator fiscalInitializator, ESIR_API.Hosts.IServer serverEsir)
        {
            if (id != null)
            {
                // pretraga bez obzira na velika i mala slova
                if (String.Compare(id, "fp000", true) == 0)
                {
                    return new Fp000();
                }
                else
                    if (String.Compare(id, "TMSRB", true) == 0)
                    {
                        return new TmSrb(fiscalInitializator, serverEsir);
                    }
                    else
                        if (String.Compare(id, "fp150", true) == 0)
                        {
                            return new Fp150(fiscalFlagCheck);
                        }
                        else if (String.Compare(id, "gp550", true) == 0)
                        {
                            // gp550 uses the same driver as fp150.
                            return new Fp150(fiscalFlagCheck);
                        }
                        else
                            if (String.Compare(id, "fp200", true) == 0)
                            {
                                return new Fp200();
                            }
                            else
                                if (String.Compare(id, "fp600", true) == 0)
                                {
                                    return new Fp600(fiscalFlagCheck);
                                }
                                else if (String.Compare(id, "fp550+", true) == 0)
                                {
                                    // fp550+ uses the same driver as fp600.
                                    return new Fp600(fiscalFlagCheck);
                                }
                                else if (String.Compare(id, "fpe200", true) == 0)
                                {
                                    return new FpE200();
                                }
                                else if (String.Compare(id, "fp550cg", true) == 0)
                                {
                                    return new Fp550cg();
                                }
                                else
                                    if (String.Compare(id, "fp200cg", true) == 0)
                                    {
                                        return new Fp200cg();
                                    }
                                    else if (String.Compare(id, "fp160cg", true) == 0)
                                    {
                                        return new Fp160cg();
                                    }
                                    else if (String.Compare(id, "fp700cg", true) == 0)
                                    {
                                        return new Fp700cg();
                                    }
                                    else if (String.Compare(id, "fp100bhrs", true) == 0)
                                    {
                                        return new Fp100bhrs();
                                    }
                                    else if (String.Compare(id, "fpflinkbhrs", true) == 0)
                                    {
                                        return new FpFLINKbhrs();
                                    }
                                    else if (String.Compare(id, "fp550mk", true) == 0)
                                    {
                                        return new Fp550mk();
                                    }
                                    else if (String.Compare(id, "Fx1300mk", true) == 0)
                                    {
                                        return new FpFX1300mk();
                                    }
                                    else if (String.Compare(id, "fp700mk", true) == 0)
                                    {
                                        return new Fp700mk();
                                    }
                                    else if (String.Compare(id, "fp550mk_V2", true) == 0)
                                    {
                                        return new Fp550mk_V2();
                                    }
            }

            return null;
        }
    }
}
