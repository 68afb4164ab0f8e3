/*
 * Copies the reply data that the terminal exchange leaves on a transaction adapter into a new
 * AuthorisationResponse. Each field is read in its own try block, so a getter that throws yields a
 * default for that field alone and is logged at debug level. Manage is called by the command
 * classes after the response status, and usually the transaction flag, have been validated. The
 * object it returns becomes the command's ResponseValue.
 */
using ECR; using Albeno.EltaLin.Test; using System; 

namespace Albeno.EltaLin { 
	internal class AuthorisationResponseManager : IAuthorisationResponseManager { 
		/// <summary>
		/// Returns a new response on each call; the adapter is only read, never changed.
		/// </summary>
		public AuthorisationResponse Manage(ITransactionParametersAdapter adapter) { 
			AuthorisationResponse response = new AuthorisationResponse(); 
			// String fields default to an empty string on failure, so later callers may see ""
			// where the adapter had no value.
			try{response.AuthorizationCode = adapter.AuthorizationCode;}catch(Exception ex){response.AuthorizationCode = string.Empty;if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage AuthorizationCode ===> {0}.", ex.Message);} 
			try{response.TransactionNumber = adapter.TransactionNumber;}catch(Exception ex){response.TransactionNumber = string.Empty;if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage TransactionNumber ===> {0}.", ex.Message);} 
			try{response.CardType = adapter.CompanyName;}catch(Exception ex){response.CardType = string.Empty;if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage CardType ===> {0}.", ex.Message);} 
			try{response.CardNumber = adapter.CardNumber;}catch(Exception ex){response.CardNumber = string.Empty;if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage CardNumber ===> {0}.", ex.Message);} 
			try{response.TransactionDate = adapter.TransactionDate;}catch(Exception ex){response.TransactionDate = string.Empty;if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage TransactionDate ===> {0}.", ex.Message);} 
			try{response.TransactionTime = adapter.TransactionTime;}catch(Exception ex){response.TransactionTime = string.Empty;if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage TransactionTime ===> {0}.", ex.Message);} 
            try{response.TidNumber = adapter.TidNumber;}catch(Exception ex){response.TidNumber = string.Empty;if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage TidNumber ===> {0}.", ex.Message);} 
            try{response.MidNumber = adapter.MidNumber;}catch(Exception ex){response.MidNumber = string.Empty;if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage MidNumber ===> {0}.", ex.Message);} 
			try{response.CompanyName = adapter.CompanyName;}catch(Exception ex){response.CompanyName = string.Empty;if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage CompanyName ===> {0}.", ex.Message);} 
            try{response.BatchNumber = adapter.BatchNumber;}catch(Exception ex){response.BatchNumber = string.Empty;if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage BatchNumber ===> {0}.", ex.Message);} 
			try{response.EmvData = adapter.EmvData;}catch(Exception ex){response.EmvData = string.Empty;if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage EmvData ===> {0}.", ex.Message);} 
			try{response.RetrievalReferenceNumber = adapter.RetrievalReferenceNumber;}catch(Exception ex){response.RetrievalReferenceNumber = string.Empty;if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage RetrievalReferenceNumber ===> {0}.", ex.Message);} 
			try{response.TransactionFlag = adapter.TransactionFlag;}catch(Exception ex){response.TransactionFlag = string.Empty;if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage TransactionFlag ===> {0}.", ex.Message);} 
			try{response.FullResponseCode = adapter.FullResponseCode;}catch(Exception ex){response.FullResponseCode = string.Empty;if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage FullResponseCode ===> {0}.", ex.Message);} 
			try{response.SignatureLine = adapter.SignatureLine;}catch(Exception ex){response.SignatureLine = string.Empty;if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage SignatureLine ===> {0}.", ex.Message);} 
			// No default is set on failure; if adapter.Totals throws, the new response keeps its
			// empty list, and if it is null, SetTotalsV3 clears and then throws, also leaving it
			// empty.
			try{response.SetTotalsV3(adapter.Totals);}catch(Exception ex){if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage SetTotalsV3 ===> {0}.", ex.Message);} 
			// This follows the totals copy, so a failure there does not affect the remaining
			// fields.
			try{response.InstallmentsNumber = adapter.InstallmentsNumber;}catch(Exception ex){response.InstallmentsNumber = string.Empty;if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage InstallmentsNumber ===> {0}.", ex.Message);} 
			// The numeric fields default to 0 on failure.
			try{response.CashAmount = adapter.CashAmount;}catch(Exception ex){response.CashAmount = 0;if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage CashAmount ===> {0}.", ex.Message);} 
			try{response.TransactionAmount1 = adapter.TransactionAmount1;}catch(Exception ex){response.TransactionAmount1 = 0;if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Albeno.EltaLin.AuthorisationResponse Manage Amount1 ===> {0}.", ex.Message);} 
			return response; 
		} 
	} 
}
