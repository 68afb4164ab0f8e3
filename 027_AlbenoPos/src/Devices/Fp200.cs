namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Driver for the FP-200. It speaks the same framed protocol with the same commands as Fp150
    /// (the setup tool's Fp200 and Fp150 send the very same frames), so it runs on Fp150's code.
    /// It differs in two things: it has no printer error-flag check (Fiscals.Get gives it none),
    /// and it accepts firmware from version 1.0 on, where Fp150 wants 1.5.
    /// </summary>
    internal class Fp200 : Fp150, IFiscal
    {
        public Fp200()
            : base(new PrinterErrorFlagNull())
        {
        }

        /// <summary>
        /// Fp150's Detects, but a firmware Fp150 refuses as older than 1.5 (Errors(0x1c)) is
        /// accepted when Fiscals.Version approves it against 1.0 and "SR".
        /// </summary>
        public new Errors Detects(Detects detects)
        {
            Errors errors = base.Detects(detects);
            if ((errors != null) && (errors.Ptr == 0x1c))
            {
                return Fiscals.Version(detects.Version, 1m, "SR") ? null : errors;
            }
            return errors;
        }
    }
}
