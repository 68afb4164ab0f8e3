/*
 * Builds an AuthorisationResponse from the reply fields an adapter holds after a terminal send.
 * Each text field is read in its own try/catch. A read that throws is logged at debug level and
 * stored as an empty string, and the remaining fields are still copied. The two amounts are copied
 * without this protection, and the per-acquirer totals go to SetTotalsV3 with any failure only
 * logged. The commands create one manager after each successful send and keep the result as their
 * ResponseValue.
 */
namespace Albeno.HypercomAsseco
{
    using System;
    
    internal class AuthorisationResponseManager : IAuthorisationResponseManager
    {
        /// <summary>
        /// Returns a new response on each call. Apart from the two unguarded amount reads, every
        /// read failure is absorbed into a default value.
        /// </summary>
        public AuthorisationResponse Manage(ITransactionParametersAdapter adapter)
        {
            AuthorisationResponse response = new AuthorisationResponse();
            try
            {
                // A throwing getter yields an empty string, which looks the same as an empty value
                // returned by the terminal.
                response.AuthorizationCode = adapter.AuthorizationCode;
            }
            catch (Exception e)
            {
                response.AuthorizationCode = string.Empty;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Albeno.HypercomAsseco.AuthorisationResponse Manage AuthorizationCode ===> {0}.", e.Message);
                }
            }

            try
            {
                response.TransactionNumber = adapter.TransactionNumber;
            }
            catch (Exception e)
            {
                response.TransactionNumber = string.Empty;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Albeno.HypercomAsseco.AuthorisationResponse Manage TransactionNumber ===> {0}.", e.Message);
                }
            }

            try
            {
                response.CardType = adapter.CompanyName;
            }
            catch (Exception e)
            {
                response.CardType = string.Empty;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Albeno.HypercomAsseco.AuthorisationResponse Manage CardType ===> {0}.", e.Message);
                }
            }

            try
            {
                response.CardNumber = adapter.CardNumber;
            }
            catch (Exception e)
            {
                response.CardNumber = string.Empty;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Albeno.HypercomAsseco.AuthorisationResponse Manage CardNumber ===> {0}.", e.Message);
                }
            }
            
            try
            {
                response.TransactionDate = adapter.TransactionDate;
            }
            catch (Exception e)
            {
                response.TransactionDate = string.Empty;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Albeno.HypercomAsseco.AuthorisationResponse Manage TransactionDate ===> {0}.", e.Message);
                }
            }
            
            try
            {
                response.TransactionTime = adapter.TransactionTime;
            }
            catch (Exception e)
            {
                response.TransactionTime = string.Empty;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Albeno.HypercomAsseco.AuthorisationResponse Manage TransactionTime ===> {0}.", e.Message);
                }
            }
            
            try
            {
                response.TidNumber = adapter.TidNumber;
            }
            catch (Exception e)
            {
                response.TidNumber = string.Empty;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Albeno.HypercomAsseco.AuthorisationResponse Manage TidNumber ===> {0}.", e.Message);
                }
            }
            
            try
            {
                response.MidNumber = adapter.MidNumber;
            }
            catch (Exception e)
            {
                response.MidNumber = string.Empty;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Albeno.HypercomAsseco.AuthorisationResponse Manage MidNumber ===> {0}.", e.Message);
                }
            }
            
            try
            {
                response.CompanyName = adapter.CompanyName;
            }
            catch (Exception e)
            {
                response.CompanyName = string.Empty;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Albeno.HypercomAsseco.AuthorisationResponse Manage CompanyName ===> {0}.", e.Message);
                }
            }
            
            try
            {
                response.BatchNumber = adapter.BatchNumber;
            }
            catch (Exception e)
            {
                response.BatchNumber = string.Empty;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Albeno.HypercomAsseco.AuthorisationResponse Manage BatchNumber ===> {0}.", e.Message);
                }
            }
            
            try
            {
                response.EmvData = adapter.EmvData;
            }
            catch (Exception e)
            {
                response.EmvData = string.Empty;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Albeno.HypercomAsseco.AuthorisationResponse Manage EmvData ===> {0}.", e.Message);
                }
            }
            
            try
            {
                response.RetrievalReferenceNumber = adapter.RetrievalReferenceNumber;
            }
            catch (Exception e)
            {
                response.RetrievalReferenceNumber = string.Empty;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Albeno.HypercomAsseco.AuthorisationResponse Manage RetrievalReferenceNumber ===> {0}.", e.Message);
                }
            }

            try
            {
                // The flag is copied as text after the commands have already validated it through
                // the flag converter.
                response.TransactionFlag = adapter.TransactionFlag;
            }
            catch (Exception e)
            {
                response.TransactionFlag = string.Empty;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Albeno.HypercomAsseco.AuthorisationResponse Manage TransactionFlag ===> {0}.", e.Message);
                }
            }

            try
            {
                response.FullResponseCode = adapter.FullResponseCode;
            }
            catch (Exception e)
            {
                response.FullResponseCode = string.Empty;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Albeno.HypercomAsseco.AuthorisationResponse Manage FullResponseCode ===> {0}.", e.Message);
                }
            }

            try
            {
                response.SignatureLine = adapter.SignatureLine;
            }
            catch (Exception e)
            {
                response.SignatureLine = string.Empty;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Albeno.HypercomAsseco.AuthorisationResponse Manage SignatureLine ===> {0}.", e.Message);
                }
            }

            try
            {
                // An empty value here may come from the adapter itself or from a failed read.
                response.InstallmentsNumber = adapter.InstallmentsNumber;
            }
            catch (Exception e)
            {
                response.InstallmentsNumber = string.Empty;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Albeno.HypercomAsseco.AuthorisationResponse Manage InstallmentsNumber ===> {0}.", e.Message);
                }
            }

            // These two reads have no try/catch. An exception here escapes Manage, and in the
            // commands it escapes Execute with ResponseValue still null.
            response.TransactionAmount1 = adapter.TransactionAmount1;
            response.CashAmount = adapter.CashAmount;

            try
            {
                // A failure reading Totals or inside SetTotalsV3 is only logged. When Totals
                // throws or is null, the response's totals list is left empty.
                response.SetTotalsV3(adapter.Totals);
            }
            catch (Exception e)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Albeno.HypercomAsseco.AuthorisationResponse Manage SetTotalsV3 ===> {0}.", e.Message);
                }
            }

            return response;
        }
    }
}
