namespace Albeno.Pos.Devices.ThermalPrinter
{
    /// <summary>
    /// Labels of the deposit slip that NCR7199 prints: the same texts as TmSrb's slip.
    /// </summary>
    internal class DepositPersentHelper
    {
        /// <summary>
        /// The labels are the same for every host.
        /// </summary>
        internal DepositPersentHelper(Hosts.Host host)
        {
        }

        internal string LX_DEPOSIT_IN
        {
            get { return "DEPOZIT ULAZ"; }
        }

        internal string LX_DEPOSIT_OUT
        {
            get { return "DEPOZIT IZLAZ"; }
        }

        internal string LX_DEPOSIT_STATUS
        {
            get { return "STANJE"; }
        }
    }
}
