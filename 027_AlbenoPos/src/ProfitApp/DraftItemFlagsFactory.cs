/*
 * Builds per-item cash-back flags from a data row or from plain values. Create(DataRow) reads the
 * exclusion flag and group name columns, falling back to false and an empty string when a column
 * is missing or cannot be read, then hands them to Create(bool, string). That overload returns
 * DraftItemNullFlags when there is neither an exclusion nor a group, and otherwise returns
 * DraftItemFrofitAppFlags holding both values.
 */
using System;
using System.Data;

using Albeno.Pos.Hosts;

namespace Albeno.Pos.ProfitApp
{
    public class DraftItemFlagsFactory
    {
        internal IDraftItemFlags Create(DataRow dr)
        {
            try
            {
                bool izuzetakProfitAppCashBack;
                string grupePopustaProfitAppCashBack;
                // The cast throws when the column is absent or holds DBNull, so either case counts
                // as not excluded.
                try { izuzetakProfitAppCashBack = (bool)dr["IzuzetakProfitAppCashBack"]; } catch { izuzetakProfitAppCashBack = false; }
                try { grupePopustaProfitAppCashBack = dr["GrupePopustaProfitAppCashBack"].ToString(); } catch { grupePopustaProfitAppCashBack = string.Empty; }
                return this.Create(izuzetakProfitAppCashBack, grupePopustaProfitAppCashBack);
            }
            catch (Exception e)
            {
                // Reached only if something outside the two guarded reads throws; the item then
                // gets flags with no exclusion and no group.
                Logger.Log.InfoFormat("DraftItemFlagsFactory/Create exception: {0}", e.Message);
                return new DraftItemNullFlags();
            }
        }

        internal IDraftItemFlags Create(bool izuzetakProfitAppCashBack, string grupePopustaProfitAppCashBack)
        {
            // Only an exact empty string counts as no group: (false, "") gives null flags, while
            // (false, "A"), (true, "") and a null group name all give DraftItemFrofitAppFlags.
            if (!izuzetakProfitAppCashBack && grupePopustaProfitAppCashBack == string.Empty)
            {
                Logger.Log.InfoFormat("DraftItemFlagsFactory/Create returned DraftItemNullFlags()");
                return new DraftItemNullFlags();
            }
            Logger.Log.InfoFormat("DraftItemFlagsFactory/Create returned DraftItemFrofitAppFlags() values: izuzetakProfitAppCashBack = {0}, grupePopustaProfitAppCashBack = {1}", izuzetakProfitAppCashBack, grupePopustaProfitAppCashBack);
            return new DraftItemFrofitAppFlags(izuzetakProfitAppCashBack, grupePopustaProfitAppCashBack);
        }
    }

    [Serializable]
    public class DraftItemFrofitAppFlags : IDraftItemFlags
    {
        bool noCashBack;
        string cashBackGroup;

        /// <summary>
        /// The parameterless form yields the same values as DraftItemNullFlags.
        /// </summary>
        public DraftItemFrofitAppFlags() : this(false, string.Empty)
        {

        }

        public DraftItemFrofitAppFlags(bool noCashBack, string cashBackGroup)
        {
            this.noCashBack = noCashBack;
            this.cashBackGroup = cashBackGroup;
        }


        public bool NoCashBack { get { return this.noCashBack; } }

        public string CashBackGroup { get { return this.cashBackGroup; } }
    }

    [Serializable]
    public class DraftItemNullFlags : IDraftItemFlags
    {
        public bool NoCashBack { get { return false; } }
        public string CashBackGroup { get { return string.Empty; } }
    }
}
