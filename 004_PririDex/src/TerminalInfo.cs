/*
 * Immutable snapshot of terminal identity: serial number, two software version strings,
 * configuration names and model name, plus a Status flag. Status is true only when the object is
 * built through the five-argument constructor.
 */
namespace PririDex
{
    internal class TerminalInfo
    {
        private readonly string deviceSerialNumber;
        private readonly string ePayEmbeddedVersion;
        private readonly string ePayProcessorVersion;
        private readonly string terminalConfigNames;
        private readonly string terminalModelName;
        /// <summary>
        /// The full constructor sets this to true; the parameterless one leaves it at the default
        /// false.
        /// </summary>
        private readonly bool status;

        internal TerminalInfo(
            string deviceSerialNumber,
            string ePayEmbeddedVersion,
            string ePayProcessorVersion,
            string terminalConfigNames,
            string terminalModelName)
        {
            this.deviceSerialNumber = deviceSerialNumber;
            this.ePayEmbeddedVersion = ePayEmbeddedVersion;
            this.ePayProcessorVersion = ePayProcessorVersion;
            this.terminalConfigNames = terminalConfigNames;
            this.terminalModelName = terminalModelName;

            status = true;
        }

        /// <summary>
        /// Yields empty strings rather than nulls, so callers need no null checks on the
        /// properties, and leaves Status false, which sets it apart from the populated form.
        /// </summary>
        internal TerminalInfo()
        {
            this.deviceSerialNumber = string.Empty;
            this.ePayEmbeddedVersion = string.Empty;
            this.ePayProcessorVersion = string.Empty;
            this.terminalConfigNames = string.Empty;
            this.terminalModelName = string.Empty;
        }

        internal string DeviceSerialNumber
        {
            get { return deviceSerialNumber; }
        }

        internal string EmbeddedVersion
        {
            get { return ePayEmbeddedVersion; }
        }

        internal string ProcessorVersion
        {
            get { return ePayProcessorVersion; }
        }

        internal string TerminalConfigNames
        {
            get { return terminalConfigNames; }
        }

        internal string TerminalModelName
        {
            get { return terminalModelName; }
        }

        internal bool Status
        {
            get { return status; }
        }
    }
}
