/*
 * Process-wide factory for receipt records and items. Initialize must run first: it builds the
 * single instance and chooses the trade item helper, and both static accessors throw
 * InvalidOperationException until then. Calling Initialize again replaces both.
 */
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;

namespace Albeno.Pos
{
    class ReceiptObjectsFactory
    {
        private readonly IFiscal fiscal;
        private static ReceiptObjectsFactory instance;
        /// <summary>
        /// Static but set in the instance constructor, so it always matches the most recent
        /// Initialize call.
        /// </summary>
        private static ITradeItemHelper tradeItemHelper;

        private ReceiptObjectsFactory(IFiscal fiscal, IThermalPrinterSerialConfiguration thermalPrinterSerialConfiguration)
        {
            this.fiscal = fiscal;

            // With a thermal printer configuration the helper formats for its paper width; without
            // one it is built from the fiscal device.
            if (thermalPrinterSerialConfiguration != null)
                tradeItemHelper = new TradeItemHelperPaperSize(thermalPrinterSerialConfiguration.PaperWidth);
            else
                tradeItemHelper = new TradeItemHelper(fiscal);
        }

        public static void Initialize(IFiscal fiscal, IThermalPrinterSerialConfiguration thermalPrinterSerialConfiguration)
        {
            instance = new ReceiptObjectsFactory(fiscal, thermalPrinterSerialConfiguration);
        }

        public static ReceiptObjectsFactory Instance
        {
            get
            {
                if(instance == null)
                    throw new System.InvalidOperationException("The factory should be initialized before the creation.");
                return instance;
            }
        }

        public static ITradeItemHelper GetTradeItemHelper
        {
            get
            {
                if (tradeItemHelper == null)
                    throw new System.InvalidOperationException("The factory should be initialized before the creation.");
                return tradeItemHelper;
            }
        }

        public ReceiptRecord CreateRecord()
        {
            // Each record and item gets the same fiscal device that was passed to Initialize.
            return new ReceiptRecord(fiscal);
        }

        public ReceiptItem CreateItem()
        {
            return new ReceiptItem(fiscal);
        }
    }
}
