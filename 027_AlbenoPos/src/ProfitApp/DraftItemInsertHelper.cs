/*
 * Three read-only flag holders, each fixing one boolean when it is constructed.
 * DraftItemInsertProfitApp works out its flag from the payments and helper it is given.
 * DraftItemInsertHelper copies that flag from any IDraftItemInsertProfitApp, and BacksInsertHelper
 * stores the value passed in.
 */
namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// ProfitApp
    /// ===== Refundacija ===== 2022-01-05
    /// </summary>
    internal class DraftItemInsertHelper : IDraftItemInsertHelper
    {
        private bool profitAppItem;
        internal DraftItemInsertHelper(IDraftItemInsertProfitApp profitApp)
        {
            // The flag is copied once, so anything the source reports afterwards is not seen here.
            this.profitAppItem = profitApp.ProfitAppItem;
        }

        public bool ProfitAppItem
        {
            get
            {
                return profitAppItem;
            }
        }
    }

    /// <summary>
    /// ===== Refundacija ===== 2022-01-05
    /// </summary>
    internal class DraftItemInsertProfitApp : IDraftItemInsertProfitApp
    {
        private bool profitAppItem;
        internal DraftItemInsertProfitApp(ProfitAppOnBacksHelper profitAppOnBacksHelper, PaymentCollection payments)
        {
            // The flag is true when payments carries a PaymentsCashBack, or when any
            // ProfitAppOnBacksHelper is passed. For example, null payments with a non-null helper
            // gives true, while both null leaves the default false.
            if (
                (payments != null && payments.PaymentsCashBack != null) ||
                (profitAppOnBacksHelper != null)
                )
            {
                profitAppItem = true;

            }
        }

        public bool ProfitAppItem
        {
            get
            {
                return profitAppItem;
            }
        }
    }

    /// <summary>
    /// ===== Refundacija ===== 2022-01-05
    /// </summary>
    internal class BacksInsertHelper : IBacksInsertHelper
    {
        private bool profitAppOnBacks;
        internal BacksInsertHelper(bool profitAppOnBacks)
        {
            this.profitAppOnBacks = profitAppOnBacks;
        }

        public bool ProfitAppOnBacks
        {
            get
            {
                return profitAppOnBacks;
            }
        }
    }
}
