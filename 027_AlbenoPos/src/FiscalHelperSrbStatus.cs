/*
 * Turns the current or a given SDC type into UI text, a one-letter flag and a status brush.
 * SYVEREL maps to "L" and every other type to "V". The members without a parameter read
 * AlbenoFiscalHelperSrb.TipServisa each time they are called, so they follow the type set there.
 */
using Albeno.Fiscal.Srb;
using Albeno.Pos.Devices;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos {
    class FiscalHelperSrbStatus {

        internal static string GetSDCTypeFlag(AlbenoFiscalHelperSrb.SDCType type) {
            if (type == AlbenoFiscalHelperSrb.SDCType.SYVEREL) {
                return "L";
            } 
            return "V";
        }

        internal static string GetSDCTypeFlag() {
            return GetSDCTypeFlag(AlbenoFiscalHelperSrb.TipServisa);
        }

        internal static string GetSDCTypeInitializationMessage {
            get {
                return string.Format("Inicijalizacija (ESIR => {0}-PFR) ", AlbenoFiscalHelperSrb.TipServisa == AlbenoFiscalHelperSrb.SDCType.SYVEREL ? "L" : "V");
            }
        }

        internal static string GetSDCTypeInitializationMessageParameter(AlbenoFiscalHelperSrb.SDCType parameter) {
            return string.Format("Inicijalizacija {0}-PFR u toku...molim sačekajte", (parameter == AlbenoFiscalHelperSrb.SDCType.SYVEREL ? "L" : "V"));
        }

        /// <summary>
        /// Red whenever flagState is False. For any other flag state, the colour depends on the
        /// current type: GreenReal for SYVEREL, LightBlue otherwise.
        /// </summary>
        internal static System.Drawing.Brush StateColor(FlagStateType flagState) {
            if (flagState == FlagStateType.False) {
                return Brushes.Red;
            }
            if (AlbenoFiscalHelperSrb.TipServisa == AlbenoFiscalHelperSrb.SDCType.SYVEREL) {
                return Brushes.GreenReal;
            }
            return Brushes.LightBlue;
        }

        /// <summary>
        /// The type a switch would move to: VSDC when the current type is SYVEREL, otherwise
        /// SYVEREL.
        /// </summary>
        internal static AlbenoFiscalHelperSrb.SDCType ChangeSDCTypeFlag {
            get {
                if (AlbenoFiscalHelperSrb.TipServisa == AlbenoFiscalHelperSrb.SDCType.SYVEREL) {
                    return AlbenoFiscalHelperSrb.SDCType.VSDC;
                }
                return AlbenoFiscalHelperSrb.SDCType.SYVEREL;
            }
        }

        /// <summary>
        /// This names the target type, so the letters are the reverse of GetSDCTypeFlag(): "V" is
        /// shown when the current type is SYVEREL.
        /// </summary>
        internal static string GetSDCTypeChangeMessage {
            get {
                return string.Format("Da li želite da promenite tip servisa na: {0}-PFR", AlbenoFiscalHelperSrb.TipServisa == AlbenoFiscalHelperSrb.SDCType.SYVEREL ? "V" : "L");
            }
        }
    }
}
