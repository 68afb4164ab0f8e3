/*
 * Chooses which payment submethods settle a return. The factory picks a table-driven configuration
 * when a returned-goods submethod id is positive, and a fixed default otherwise. Both kinds derive
 * their type from which submethods are non-null: None without a default, Default with only a
 * default, and BacksWithReplacement with both.
 */
using System;
using System.Data;

namespace Albeno.Pos {
    /// <summary>
    /// Choosing Backs2PayConfiguration according with payment submethods 
    /// </summary>
    class Backs2PayConfiguration : IBacks2PayConfiguration {
        private Albeno.Pos.PaymentSubmethod backsPaymentDefault;
        private Albeno.Pos.PaymentSubmethod backsPaymentReturnGoods;
        private Backs2PayConfigurationType backs2PayConfigurationType = Backs2PayConfigurationType.Default;
	    private int backsId = 6;

        /// <summary>
        /// Id 6 and the returned-goods id are both looked up in the same table. Either one can come
        /// back null independently.
        /// </summary>
        internal Backs2PayConfiguration(System.Data.DataTable dt, int paymentReturnGoodsId) {
            backsPaymentDefault = SetPaymentSubmethod(dt, backsId);
            backsPaymentReturnGoods = SetPaymentSubmethod(dt, paymentReturnGoodsId);           
        }

        /// <summary>
        /// Check if payment submethod belong to special payment submethods iterating dataTable
        /// </summary>
        /// <param name="sifra">Payment submethod Id</param>
        private Albeno.Pos.PaymentSubmethod SetPaymentSubmethod(System.Data.DataTable dt, int sifra) {
            try {
                // Builds a DataTable filter expression such as "Sifra = 9". Only the first
                // matching row is used.
                System.Data.DataRow[] submethodRows = dt.Select("Sifra = " + sifra);
                if (submethodRows.Length > 0) {
                    var submethodRow = submethodRows[0];
                    int id = Albeno.Pos.SCO.Converter.Convert2Int(submethodRow["Sifra"]);
                    string name = submethodRow["naziv"].ToString();
                    string zbirnaSifra = submethodRow["ZbirnaSifra"].ToString();
                    string smer = submethodRow["Smer"].ToString();
                    // The row counts only when ZbirnaSifra is "1" and Smer is "-". A row that
                    // exists but fails this check gives null, just as a missing row does.
                    if (zbirnaSifra == "1" && smer == "-") {
                        return new Albeno.Pos.PaymentSubmethod(id, name);
                    }
                }
            }
            catch {
                return null;
            }
            return null;
        }

        public Albeno.Pos.PaymentSubmethod BacksPaymentDefault {
            get { return this.backsPaymentDefault; }
        }

        public Albeno.Pos.PaymentSubmethod BacksPaymentReturnGoods {
            get { return backsPaymentReturnGoods; }
        }

        /// <summary>
        /// Example: the returned-goods row qualifies but row 6 does not, so the result is None,
        /// because the default is checked first.
        /// </summary>
        public Backs2PayConfigurationType Backs2PayConfigurationType {
            get {
                if (this.backsPaymentDefault == null) {
                    return Backs2PayConfigurationType.None;
                }
                if (this.backsPaymentReturnGoods == null) {
                    return Backs2PayConfigurationType.Default;
                }
                else {
                    return Backs2PayConfigurationType.BacksWithReplacement;
                }
            }
        }
    }

    /// <summary>
    /// Default Backs2PayConfigurationType
    /// </summary>
    class Backs2PayConfigurationDefault : IBacks2PayConfiguration {
        private Albeno.Pos.PaymentSubmethod backsPaymentDefault;
        private Albeno.Pos.PaymentSubmethod backsPaymentReturnGoods;
        private Backs2PayConfigurationType backs2PayConfigurationType = Backs2PayConfigurationType.Default;
        private int backsId = 6;

        /// <summary>
        /// Only the default submethod is set, with id 6 and an empty name. BacksPaymentReturnGoods
        /// stays null, so this class always reports Default.
        /// </summary>
        internal Backs2PayConfigurationDefault() {
            this.backsPaymentDefault = new Albeno.Pos.PaymentSubmethod(backsId, string.Empty);
        }

        public Albeno.Pos.PaymentSubmethod BacksPaymentDefault {
            get { return this.backsPaymentDefault; }
        }

        public Albeno.Pos.PaymentSubmethod BacksPaymentReturnGoods {
            get { return this.backsPaymentReturnGoods; }
        }

        public Backs2PayConfigurationType Backs2PayConfigurationType {
            get {
                if (this.backsPaymentDefault == null) {
                    return Backs2PayConfigurationType.None;
                }
                if (this.backsPaymentReturnGoods == null) {
                    return Backs2PayConfigurationType.Default;
                }
                else {
                    return Backs2PayConfigurationType.BacksWithReplacement;
                }
            }
        }
    }

    /// <summary>
    /// Backs2PayConfigurationFactory
    /// </summary>
    class Backs2PayConfigurationFactory {
        /// <summary>
        /// If there is no returned goods Id (not greater than 0), Default configuration according with 6 Id.
        /// If Returned goods Id is given, BacksWithReplacement configuration bacomes actual.
        /// </summary>
        internal static IBacks2PayConfiguration Create(System.Data.DataTable dt, int paymentReturnedGoodsId) {
            // Zero or a negative id selects the fixed default, and the table is not read at all.
            if (paymentReturnedGoodsId > 0) {
                return new Backs2PayConfiguration(dt, paymentReturnedGoodsId);
            }
            else {
                return new Backs2PayConfigurationDefault();
            }
        }
    }
}
