/*
 * Carries installment options for a terminal payment, built either from a fixed count or from a
 * range string; the constructor not used leaves its field at 0 or null.
 */
namespace Albeno.Pos.Devices
{
    internal class PosTerminalInstallmentsParameters
    {
        private int installments;

        private string installmentsRange;

        internal PosTerminalInstallmentsParameters(int installments)
        {
            this.installments = installments;
        }

        internal PosTerminalInstallmentsParameters(string installmentsRange)
        {
            this.installmentsRange = installmentsRange;
        }

        internal int Installments => this.installments;

        internal string InstallmentsRange => this.installmentsRange;
    }
}
