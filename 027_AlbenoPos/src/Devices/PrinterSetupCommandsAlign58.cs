/*
 * Holds an optional alignment command and returns it from SetAline. The parameterless constructor
 * stores null, so callers must accept a null array.
 */
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Devices
{
    class PrinterSetupCommandsAlign58 : IPrinterSetupCommandsAlign58
    {
        #region attributes

        byte[] command;
        #endregion

        #region constructors

        internal PrinterSetupCommandsAlign58(byte[] command)
        {
            this.command = command;
        }

        internal PrinterSetupCommandsAlign58()
        {
            this.command = null;
        }
        #endregion

        #region IPrinterSetupCommandsAline58 Members

        public byte[] SetAline()
        {
            return command;
        }
        #endregion
    }
}
