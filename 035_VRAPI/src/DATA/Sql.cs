/*
 * Stores and reads back the per-receipt JSON record through two stored procedures, keyed by the
 * receipt GUID. SetVReceiptJSON works out the transaction flag from the response and reports 0 or
 * 27. GetVReceiptJSON turns the stored row into a VReceiptJson that says whether the receipt
 * should be sent again.
 */
using System;
using System.Data;
using VR_API.CLASS_OBJECT;
using VR_API.ENUM;
using VR_API.JSON;

namespace VR_API.DATA
{
    public class Sql
    {
        DataObjects dObjects;

        public Sql(string connectionString)
        {
            dObjects = new DataObjects(connectionString);
        }

        public VReceiptJson GetVReceiptJSON(Guid guid)
        {

           // Null on failure; the indexing below then throws inside the try and falls through to
           // the defaults.
           var ds = GetRawDataSet(guid);

            string MetaData ;
            bool Poslato = false;
            int TransactionFlag = -1;
            bool Posalji = true;

            try
            {
                MetaData = ds.Tables[0].Rows[0]["MetaData"].ToString();
                Poslato = (bool)ds.Tables[0].Rows[0]["Poslato"];
                try
                {
                    // A missing or non-numeric flag reads as -1.
                    TransactionFlag = Convert.ToInt32(ds.Tables[0].Rows[0]["TransactionFlag"]);
                }
                catch
                {
                    TransactionFlag = -1;
                }
            
                // Posalji becomes false for rows already sent and for rows stored with flag 99.
                if(Poslato || TransactionFlag == 99)
                {
                    Posalji = false;
                }

            }
            catch
            {
                 // No row, or a bad Poslato value, gives empty metadata and Posalji false, while
                 // the flag keeps -1.
                 MetaData =  string.Empty; 
                 Poslato = false;
                 Posalji = false;
            }
            
           

            // The cast accepts any int value, so stored flags such as -1 or 97 pass straight
            // through.
            return new VReceiptJson()
            {
                GetMetaData = MetaData,
                GetPoslato = Poslato,
                GetVReceiptResponseTransactionFlag = (VReceiptResponseTransactionFlag)TransactionFlag,
                Posalji = Posalji

            };
        }

        public int SetVReceiptJSON(Guid guid,  string json, bool Poslao, JVReceiptResponseRoot jvReceiptResponseRoot, string error)
            {
            // Returns 27 when the write failed and 0 otherwise.
            var ds = SetRawDataSet(guid, json, Poslao, jvReceiptResponseRoot, error);
            if(ds == null)
                return 27;
            return 0;
            }


        private DataSet SetRawDataSet(Guid guid ,string json, bool poslato, JVReceiptResponseRoot jvReceiptResponseRoot, string error)
        {
            string procedura = "sp_SetLayaltyTransactionForRetry";
            int TransactionFlag = -1;

            try
            {
                // The flag is first taken from the response's first transaction_flag, or set to 98
                // if that cannot be read. A null response then overrides it with 97, and an empty
                // status overrides it with 99. Example: the BO response, with status set and flag
                // 100, stores 100; an empty new response stores 99.
                TransactionFlag = jvReceiptResponseRoot.transactions[0].transaction_flag;
            }
            catch
            {
                TransactionFlag = 98;
            }
            if(jvReceiptResponseRoot == null)
            {
                TransactionFlag = 97;
            }
            else if(string.IsNullOrEmpty(jvReceiptResponseRoot.status))
            {
                TransactionFlag = 99;
            }


            try
            {
                var ds = dObjects.KreirajDatasetPodaci_ConnectionString(procedura, new object[,]
                  {{ "@Pk_GuidRacunZaglavlje" , guid },
                   { "@MetaData"             , json },
                   { "@Poslato"              , poslato },
                   { "@TransactionFlag"      , TransactionFlag},
                   { "@ErrorInfo"             , error},
                  });

                return ds;
            }
            catch
            {
                // A failure becomes null, which SetVReceiptJSON maps to 27.
                return null;
            }
        }
         

        private DataSet GetRawDataSet(Guid guid)
        {
            string procedura = "sp_GetLayaltyTransactionForRetry";

            try
            {
                var ds = dObjects.KreirajDatasetPodaci_ConnectionString(procedura, new object[,]
                  {{ "@Pk_GuidRacunZaglavlje" , guid }});

                return ds;
            }
            catch
            {
                return null;
            }
        }



    }
}
