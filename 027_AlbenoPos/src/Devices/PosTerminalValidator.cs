/*
 * Classifies a POS terminal by its concrete type into an ECRProtocolType and derives
 * terminal-specific behaviour from that single value. The behaviour covers whether a terminal
 * manager is allowed, which manager to build, whether state checking is used, and which
 * transaction choices the UI offers. The protocol type is fixed in the constructor and never
 * changes, so every method answers consistently for the life of the validator.
 */
using System.Collections.Generic;

using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    #region PosTerminalValidator

    /// <summary>
    /// Validator.
    /// </summary>
    internal class PosTerminalValidator : IPosTerminalValidator
    {
        /// <summary>
        /// Set once in the constructor; every feature decision in this class reads only this field,
        /// apart from the printer-flag check.
        /// </summary>
        private readonly ECRProtocolType protocolType;
        private readonly IPosTerminal posTerminal;
        
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PosTerminalValidator"/> class.
        /// </summary>
        /// <param name="posTerminal">The pos terminal.</param>
        internal PosTerminalValidator(IPosTerminal posTerminal)
        {
            this.posTerminal = posTerminal;

            // The checks are independent ifs, so if a terminal matched several types, the last
            // match would win. A terminal matching none keeps the default ECRProtocolType value.
            if (posTerminal is BullEcrApiPosTerminal)
            {
                protocolType = ECRProtocolType.Bull;
            }
            if (posTerminal is AssecoEcrApiPosTerminal)
            {
                protocolType = ECRProtocolType.Asseco;
            }
            if (posTerminal is DratetiaEcrApiPosTerminal)
            {
                protocolType = ECRProtocolType.Dratetia;
            }
            if (posTerminal is BankSoftEcrApiPosTerminal)
            {
                protocolType = ECRProtocolType.BankSoft;
            }
        }

        #endregion

        #region IPosTerminalValidator Members

        /// <summary>
        /// Posterminals the manager allow.
        /// </summary>
        /// <returns></returns>
        public bool PosTerminalManagerAllow()
        {
            // Only Bull and Dratetia get a real manager; other terminals get the no-op manager below.
            return protocolType == ECRProtocolType.Bull || protocolType == ECRProtocolType.Dratetia;
        }

        /// <summary>
        /// Uses the eft transaction state.
        /// </summary>
        /// <returns></returns>
        public bool UseCheckState()
        {
            // Only the Dratetia protocol uses state checking; this matches the CheckState choice
            // added below.
            return protocolType == ECRProtocolType.Dratetia;
        }

        /// <summary>
        /// Gets the type of the protocol.
        /// </summary>
        /// <value>
        /// The type of the protocol.
        /// </value>
        public ECRProtocolType ProtocolType
        {
            get { return protocolType; }
        }

        /// <summary>
        /// Creates the pos terminal manager.
        /// </summary>
        /// <param name="fiscal">The fiscal.</param>
        /// <param name="host">The host.</param>
        /// <returns></returns>
        public IPosTerminalManager CreatePosTerminalManager(IFiscal fiscal, Host host)
        {
            // Any exception while building a manager falls back to the no-op manager instead of
            // propagating.
            try
            {
                if (protocolType == ECRProtocolType.Bull)
                {
                    return new PosTerminalManager(posTerminal, fiscal, host);
                }
                else if (protocolType == ECRProtocolType.Dratetia)
                {
                    return new PosTerminalDratetiaManager(posTerminal, fiscal, host);
                }
                else
                {
                    return new PosTerminalManagerNone();
                }
            }
            catch
            {
                return new PosTerminalManagerNone();
            }
        }

        /// <summary>
        /// Pos transaction choise list
        /// </summary>
        /// <returns></returns>
        public Dictionary<PosTerminalButtonChoiceType, string> PosTransactionChoiseList()
        {
            // The helpers run in a fixed order that sets the order of insertion. Each adds a
            // distinct key at most once, so Dictionary.Add never hits a duplicate.
            Dictionary<PosTerminalButtonChoiceType, string> listOfChoise = new Dictionary<PosTerminalButtonChoiceType, string>();
            OnPosTransactionChoiseListCopyLast(listOfChoise);
            OnPosTransactionChoiseVoidLast(listOfChoise);
            OnPosTransactionChoiseConfirmTransaction(listOfChoise);
            OnPosTransactionChoiseCheckState(listOfChoise);
            return listOfChoise;
        }

        private void OnPosTransactionChoiseListCopyLast(Dictionary<PosTerminalButtonChoiceType, string> listOfChoise)
        {
            // The copy-last choice is offered only when the terminal's PrinterFlag is "0", and it
            // is stored under the Sales key.
            if (posTerminal.PrinterFlag == "0")
            {
                listOfChoise.Add(PosTerminalButtonChoiceType.Sales, "Kopija poslednje transakcije");
            }
        }

        private void OnPosTransactionChoiseVoidLast(Dictionary<PosTerminalButtonChoiceType, string> listOfChoise)
        {
            // Void-last is added for every protocol type.
            listOfChoise.Add(PosTerminalButtonChoiceType.VoidLast, "STORNO POSLEDNJE TRANSAKCIJE");
        }

        private void OnPosTransactionChoiseConfirmTransaction(Dictionary<PosTerminalButtonChoiceType, string> listOfChoise)
        {
            if (protocolType == ECRProtocolType.Dratetia)
            {
                listOfChoise.Add(PosTerminalButtonChoiceType.ConfirmTransaction, "POTVRDA TRANSAKCIJE");
            }
        }

        private void OnPosTransactionChoiseCheckState(Dictionary<PosTerminalButtonChoiceType, string> listOfChoise)
        {
            if (protocolType == ECRProtocolType.Dratetia)
            {
                // The label comes from UI.Strings.List[955], not from a literal like the other
                // choices.
                listOfChoise.Add(PosTerminalButtonChoiceType.CheckState, UI.Strings.List[955]);
            }
        }

        #endregion
    }

    #endregion
}
