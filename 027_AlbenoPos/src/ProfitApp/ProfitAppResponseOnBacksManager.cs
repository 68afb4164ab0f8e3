/*
 * Maps stored ProfitApp data from a DataSet into a ProfitAppResponseOnBacks, reading only the
 * first row of the third table.
 */
namespace Albeno.Pos.ProfitApp {
    using System.Data;
	using Albeno.Pos;
	using Albeno.Pos.SCO;

	internal class ProfitAppResponseOnBacksManager {
		internal static ProfitAppResponseOnBacks Manage(DataSet ds) {
			// With fewer than three tables, or an empty third table, an object with every property
			// at its default is returned instead of null. The stored flag column is cast straight
			// to ProfitAppRequestType.
			if (ds.Tables.Count > 2 && ds.Tables[2].Rows.Count > 0) {
				DataRow dr = ds.Tables[2].Rows[0];
				ProfitAppResponseOnBacks result = new ProfitAppResponseOnBacks() {
					Pk_Id = Converter.Convert2Long(dr["Pk_Id"]),
					TransactionId = Converter.Convert2Long(dr["TransactionId_ProfitApp"]),
					CashBackBase = Converter.Convert2Decimal(dr["CashBackBase_ProfitApp"]),
					AppRequestType = (ProfitAppRequestType)Converter.Convert2Int(dr["TransactionFlag_ProfitApp"]),
					Code = dr["ID_Code_ProfitApp"].ToString(),
					RequestId = dr["RequestId"].ToString(),

					ProfitAppAmount = Converter.Convert2Decimal(dr["ProfitAppAmount"]),
				};

				return result;
			}

			return new ProfitAppResponseOnBacks();
		}
	}
}
