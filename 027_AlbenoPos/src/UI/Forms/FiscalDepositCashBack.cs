/*
 * Books the cash paid out for cash back. For each payment that has both a cash back deposit and a
 * cash back cash payment with a positive total, the total is booked as a negative deposit, first
 * on the fiscal device and then on the host. A null return means every such payment was booked.
 * The first error ends the loop, and payments booked before it stay booked.
 */
namespace Albeno.Pos.UI.Forms {
	using System;
	using System.Windows.Forms;

	using Albeno.Pos.Devices;
	using Albeno.Pos.Hosts;
	using Albeno.Pos.UI;

	using Deposit = Albeno.Pos.Devices.Deposit;

	internal class FiscalDepositCashBack : IFiscalDepositCashBack {

		#region Overrides 

		public Errors DoDeposit(IFiscal fiscal, PaymentCollection paymentCollection, Host host) {

			try {
				Errors errors = null ;
				foreach ( Payment payment in paymentCollection ) {
					if ( payment.DepositOutOnCashBack != null && payment.PaymentCashOnCashBack != null ) {

						if ( payment.PaymentCashOnCashBack.Total > 0.0m ) {
							decimal kcb = payment.PaymentCashOnCashBack.Total;
							Deposit allCash = new Deposit();

			                // The amount is negated so the cash goes out of the drawer: a 200.00
			                // cash back is sent as -200.00, and the same signed value goes to the
			                // host below.
			                errors = fiscal.Deposit(allCash, -kcb);
							if ( errors != null ) {
								Logger.Log.WarnFormat("FiscalDepositCashBack.DoDeposit has failed /fiscal.Deposit command/. {0}",errors.Message);
								return errors;
							}

							errors = host.SetDeposit(payment.DepositOutOnCashBack.Id, -kcb, host.User.Ptr);
				            if ( errors != null ) {
				            	Logger.Log.WarnFormat("FiscalDepositCashBack.DoDeposit has failed /host.SetDeposit method/. {0}",errors.Message);
				            	return errors;
							}
				        }
					}
				}
				return null;
			}
			catch ( Exception exception ) {
				Logger.Log.WarnFormat("FiscalDepositCashBack.DoDeposit has failed. {0}",exception.Message);
				return new Errors("Greška prilikom cash back depozit funkcije");
			}
		}
		#endregion Overrides
	}
}
