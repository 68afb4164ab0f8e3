namespace Albeno.Pos.Hosts
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using Pos.UI;
    using Pos.UI.Forms;

    class EftInstallmentValidator : IEftInstallmentValidator
    {
        IWin32Window owner;

        internal EftInstallmentValidator(IWin32Window owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Divides the amount by the number of instalments; zero instalments throw
        /// DivideByZeroException. For example, 1000 over 6 is 166.67; with a minimum of 200, the
        /// message suggests 5 instalments.
        /// </summary>
        public bool Validated(decimal amount, int installments, decimal minValue, string currency)
        {
            decimal valueInstalment = (decimal)amount / installments;

            if (valueInstalment < minValue)
            {
                var instalmentsPossible = "";
                if (installments > 1)
                {
                    // Truncates toward zero, and a suggestion is shown only when more than one
                    // instalment would be possible; a minValue of 0 never gets here.
                    int instalmentsPossibleValue = (int)(amount / minValue);
                    if (instalmentsPossibleValue > 1)
                    {
                        instalmentsPossible = String.Format(Strings.List[845], instalmentsPossibleValue);
                    }
                }

                    string _message = String.Format(Strings.List[846], Environment.NewLine, minValue, instalmentsPossible, currency);
                MessageAlert.Show(owner, _message);
                return false;
            }

            return true;
        }
    }
}
