/*
 * Tracks a receipt's state, starting at Closed, against a fixed table of allowed next states. A
 * fiscal receipt opens, registers items and payments, then closes, while a non-fiscal one opens,
 * prints and closes. Callers check a move with ValidateTransition and apply it with Transition.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configurator.Devices.ThermalPrinter
{
    internal class StateManager
    {
        private const string openedConfigurationName = "pos.receipt.state";
        private IDictionary<ReceiptStateType, IList<ReceiptStateType>> allowedTransitions;
        private ReceiptStateType state;

        public StateManager()
        {
            Initialize();
            state = ReceiptStateType.Closed;
        }

        private void Initialize()
        {
            allowedTransitions = new Dictionary<ReceiptStateType, IList<ReceiptStateType>>();

            allowedTransitions.Add(ReceiptStateType.Closed, new List<ReceiptStateType>());
            // A receipt can only be opened from Closed, so ValidateTransition rejects any other
            // step from here, such as straight to PaymentsRegistration.
            allowedTransitions[ReceiptStateType.Closed].Add(ReceiptStateType.OpenedFiscal);
            allowedTransitions[ReceiptStateType.Closed].Add(ReceiptStateType.OpenedNonFiscal);

            allowedTransitions.Add(ReceiptStateType.OpenedFiscal, new List<ReceiptStateType>());
            // An opened fiscal receipt has no direct route to Closed; it must pass through item or
            // payment registration first.
            allowedTransitions[ReceiptStateType.OpenedFiscal].Add(ReceiptStateType.ItemsRegistration);
            allowedTransitions[ReceiptStateType.OpenedFiscal].Add(ReceiptStateType.PaymentsRegistration);

            allowedTransitions.Add(ReceiptStateType.ItemsRegistration, new List<ReceiptStateType>());
            // Each registration and printing state lists itself, so repeated items, payments or
            // print lines are allowed.
            allowedTransitions[ReceiptStateType.ItemsRegistration].Add(ReceiptStateType.ItemsRegistration);
            allowedTransitions[ReceiptStateType.ItemsRegistration].Add(ReceiptStateType.PaymentsRegistration);
            allowedTransitions[ReceiptStateType.ItemsRegistration].Add(ReceiptStateType.Closed);

            allowedTransitions.Add(ReceiptStateType.PaymentsRegistration, new List<ReceiptStateType>());
            allowedTransitions[ReceiptStateType.PaymentsRegistration].Add(ReceiptStateType.PaymentsRegistration);
            allowedTransitions[ReceiptStateType.PaymentsRegistration].Add(ReceiptStateType.Closed);

            allowedTransitions.Add(ReceiptStateType.OpenedNonFiscal, new List<ReceiptStateType>());
            allowedTransitions[ReceiptStateType.OpenedNonFiscal].Add(ReceiptStateType.PrintingNonFiscal);
            allowedTransitions[ReceiptStateType.OpenedNonFiscal].Add(ReceiptStateType.Closed);

            allowedTransitions.Add(ReceiptStateType.PrintingNonFiscal, new List<ReceiptStateType>());
            allowedTransitions[ReceiptStateType.PrintingNonFiscal].Add(ReceiptStateType.PrintingNonFiscal);
            allowedTransitions[ReceiptStateType.PrintingNonFiscal].Add(ReceiptStateType.Closed);
        }

        /// <summary>
        /// Returns false for any state that has no entry in the table, as well as for targets not
        /// listed under the current state.
        /// </summary>
        public bool ValidateTransition(ReceiptStateType newState)
        {
            if (!allowedTransitions.ContainsKey(state))
            {
                return false;
            }

            return allowedTransitions[state].Contains(newState);
        }

        /// <summary>
        /// Sets the state without checking the table, so a caller that skips ValidateTransition can
        /// reach any state.
        /// </summary>
        public void Transition(ReceiptStateType newState)
        {
            state = newState;
        }

        public ReceiptStateType State
        {
            get { return state; }
        }
    }
}
