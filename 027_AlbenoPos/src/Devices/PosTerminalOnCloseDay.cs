using System.Windows.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Devices
{
    #region IPosTerminalOnCloseDay

    /// <summary>
    /// Interface for posTerminalOnCloseDay.
    /// </summary>
    internal interface IPosTerminalOnCloseDay
    {
        void CloseDay();
    }

    #endregion

    #region PosTerminalOnCloseDayFactory

    /// <summary>
    /// Factory for PosTerminalOnCloseDay.
    /// </summary>
    /// <seealso cref="Albeno.Pos.Devices.IPosTerminalOnCloseDay" />
    internal class PosTerminalOnCloseDayFactory
    {
        /// <summary>
        /// Creates the specified pos terminal.
        /// </summary>
        /// <param name="posTerminal">The pos terminal.</param>
        /// <param name="eftConfiguration">The eft configuration.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="fiscal">The fiscal.</param>
        /// <param name="host">The host.</param>
        /// <returns></returns>
        internal IPosTerminalOnCloseDay Create(
            IPosTerminal posTerminal, IEftConfiguration eftConfiguration, IWin32Window owner, IFiscal fiscal, Host host)
        {
            // Name match ignores case, but PrintFlag must be exactly "0", meaning the register
            // prints the slip.
            if (eftConfiguration.Name.ToLower() == "asseco" &&
                eftConfiguration.PrintFlag == "0")
            {
                return new PosTerminalAssecoOnCloseDay(posTerminal, eftConfiguration, owner, fiscal, host);
            }
            if (eftConfiguration.Name.ToLower() == "bull" &&
                eftConfiguration.PrintFlag == "0")
            {
                // Bull with PrintFlag "0" prints the slip on the register.
                return new PosTerminalBullOnCloseDaySlip(posTerminal, owner, fiscal, host);
            }
            // Every other combination, including other vendors and any non-"0" flag, closes and
            // logs without printing.
            return new PosTerminalBullOnCloseDay(posTerminal, host);
        }
    }

    #endregion
}
