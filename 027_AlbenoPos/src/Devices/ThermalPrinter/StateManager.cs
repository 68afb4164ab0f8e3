/*
 * Tracks the state of the current receipt as a small state machine and keeps it in configuration.
 * The constructor builds the transition table, then reads the last state from the
 * "pos.receipt.state" setting, defaulting to 1. ValidateTransition only answers whether a move is
 * allowed and Transition only records it, so callers need to validate first. Transition accepts
 * any state and writes it back under the same setting.
 */
using System.Collections.Generic;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class StateManager
    {
        #region Variables

        private const string openedConfigurationName = "pos.receipt.state";

        private IDictionary<ReceiptStateType, IList<ReceiptStateType>> allowedTransitions;

        private ReceiptStateType state;

        #endregion

        public StateManager()
        {
            Initialize();
            // The stored int is cast to ReceiptStateType without checking. A value that is not a
            // key of the table makes every later ValidateTransition return false.
            state = (ReceiptStateType)Setup.Get(openedConfigurationName, 1);
        }

        #region Methods

        private void Initialize()
        {
            allowedTransitions = new Dictionary<ReceiptStateType, IList<ReceiptStateType>>();
            allowedTransitions.Add(ReceiptStateType.Closed, new List<ReceiptStateType>());
            allowedTransitions[ReceiptStateType.Closed].Add(ReceiptStateType.OpenedFiscal);
            allowedTransitions[ReceiptStateType.Closed].Add(ReceiptStateType.OpenedNonFiscal);

            // OpenedFiscal has no direct move to Closed, so a fiscal receipt reaches Closed only
            // from ItemsRegistration or PaymentsRegistration. PaymentsRegistration cannot go back
            // to ItemsRegistration.
            allowedTransitions.Add(ReceiptStateType.OpenedFiscal, new List<ReceiptStateType>());
            allowedTransitions[ReceiptStateType.OpenedFiscal].Add(ReceiptStateType.ItemsRegistration);
            allowedTransitions[ReceiptStateType.OpenedFiscal].Add(ReceiptStateType.PaymentsRegistration);

            allowedTransitions.Add(ReceiptStateType.ItemsRegistration, new List<ReceiptStateType>());
            allowedTransitions[ReceiptStateType.ItemsRegistration].Add(ReceiptStateType.ItemsRegistration);
            allowedTransitions[ReceiptStateType.ItemsRegistration].Add(ReceiptStateType.PaymentsRegistration);
            allowedTransitions[ReceiptStateType.ItemsRegistration].Add(ReceiptStateType.Closed);

            allowedTransitions.Add(ReceiptStateType.PaymentsRegistration, new List<ReceiptStateType>());
            allowedTransitions[ReceiptStateType.PaymentsRegistration].Add(ReceiptStateType.PaymentsRegistration);
            allowedTransitions[ReceiptStateType.PaymentsRegistration].Add(ReceiptStateType.Closed);

            // A non-fiscal receipt may close straight after opening, unlike a fiscal one.
            allowedTransitions.Add(ReceiptStateType.OpenedNonFiscal, new List<ReceiptStateType>());
            allowedTransitions[ReceiptStateType.OpenedNonFiscal].Add(ReceiptStateType.PrintingNonFiscal);
            allowedTransitions[ReceiptStateType.OpenedNonFiscal].Add(ReceiptStateType.Closed);

            allowedTransitions.Add(ReceiptStateType.PrintingNonFiscal, new List<ReceiptStateType>());
            allowedTransitions[ReceiptStateType.PrintingNonFiscal].Add(ReceiptStateType.PrintingNonFiscal);
            allowedTransitions[ReceiptStateType.PrintingNonFiscal].Add(ReceiptStateType.Closed);
        }

        /// <summary>
        /// For example, from Closed a move to OpenedFiscal is allowed but a move to
        /// ItemsRegistration is not. From ItemsRegistration, staying in ItemsRegistration is
        /// allowed.
        /// </summary>
        public bool ValidateTransition(ReceiptStateType newState)
        {
            if (!allowedTransitions.ContainsKey(state))
            {
                return false;
            }
            return allowedTransitions[state].Contains(newState);
        }

        public void Transition(ReceiptStateType newState)
        {
            state = newState;
            Setup.Set(openedConfigurationName, (int)state);
        }

        public ReceiptStateType State
        {
            get { return state; }
        }

        #endregion
    }
}
