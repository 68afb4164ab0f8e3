/*
 * Turns a status byte from the fiscal device into a Macedonian error message for the UI.
 * ErrorOnFiscal subtracts 128 from the byte to get an error number, and a switch returns the
 * static string field whose name ends in that number. The fields are plain assignable statics read
 * at call time, so replacing one changes what later calls return. Any number without a case, and
 * any exception, yields an empty string, so an empty result means no message is known for that
 * byte.
 */
namespace Albeno.Pos.UI
{
    internal class FiscalErrorMK
    {
        /// <summary>
        /// The byte is expected to carry the error number above a base of 128, so a value of 128 or
        /// less becomes zero or negative and matches no case. The result is either one of the
        /// message fields or string.Empty.
        /// </summary>
        internal static string ErrorOnFiscal(byte flags)
        {
            string result;
            try
            {
                // Subtracting an int from a byte is done in int, so there is no wraparound: 129
                // gives 1 (ERR_SALE_OVERFLOW_1), 200 gives 72 (ERR_FM_WRITERECORD_72), 255 gives
                // 127, which has no case, and 0 gives -128.
                int errorCode = (int)(flags - 128);
                // Case labels are sparse, from 1 to 126, and gaps such as 8, 9, 17, 18 and 30 to
                // 40 fall to the default branch. The number at the end of each field name matches
                // the case that returns it.
                switch (errorCode)
                {
                    case 1:
                        result = FiscalErrorMK.ERR_SALE_OVERFLOW_1;
                        break;
                    case 2:
                        result = FiscalErrorMK.ERR_INCORRECT_TAXLINK_2;
                        break;
                    case 3:
                        result = FiscalErrorMK.ERR_NO_MORE_TRANS_3;
                        break;
                    case 4:
                        result = FiscalErrorMK.ERR_NO_MORE_PAYMENTS_4;
                        break;
                    case 5:
                        result = FiscalErrorMK.ERR_TRNAMOUNT_ZERO_5;
                        break;
                    case 6:
                        result = FiscalErrorMK.ERR_BGN_PAY_6;
                        break;
                    // Code 7 and code 118 return fields holding the same text, so the message
                    // alone cannot tell them apart.
                    case 7:
                        result = FiscalErrorMK.ERR_FORBIDDEN_OPERATION_7;
                        break;
                    case 10:
                        result = FiscalErrorMK.ERR_WRONG_DATE_TIME_10;
                        break;
                    case 11:
                        result = FiscalErrorMK.ERR_TOO_MANY_DOTS_11;
                        break;
                    case 12:
                        result = FiscalErrorMK.ERR_TOO_MANY_PLUSMINUS_12;
                        break;
                    case 13:
                        result = FiscalErrorMK.ERR_PLUSMINUS_INCORRECT_POS_13;
                        break;
                    case 14:
                        result = FiscalErrorMK.ERR_INCORRECT_SYMBOL_14;
                        break;
                    case 15:
                        result = FiscalErrorMK.ERR_TOO_MANY_DOTSYMBOLS_15;
                        break;
                    case 16:
                        result = FiscalErrorMK.ERR_TOO_MANY_SYMBOLS_16;
                        break;
                    case 19:
                        result = FiscalErrorMK.ERR_OPEN_BON_19;
                        break;
                    case 20:
                        result = FiscalErrorMK.ERR_INCORRECT_KEY_20;
                        break;
                    case 21:
                        result = FiscalErrorMK.ERR_BADVALUE_ENTERED_21;
                        break;
                    case 22:
                        result = FiscalErrorMK.ERR_PLUSMINUS_IMPOSSIBLE_22;
                        break;
                    case 23:
                        result = FiscalErrorMK.ERR_IMPOSSIBLE_VOID_23;
                        break;
                    case 24:
                        result = FiscalErrorMK.ERR_NO_SAME_TRANS_24;
                        break;
                    case 25:
                        result = FiscalErrorMK.ERR_NOTOPENBON_25;
                        break;
                    case 26:
                        result = FiscalErrorMK.ERR_PLU_NOT_ENOUGH_STO_26;
                        break;
                    case 27:
                        result = FiscalErrorMK.ERR_INCORRECT_SCALES_COM_27;
                        break;
                    case 28:
                        result = FiscalErrorMK.ERR_NOT_ENOUGH_CASH_28;
                        break;
                    case 29:
                        result = FiscalErrorMK.ERR_EMPTY_NAME_29;
                        break;
                    case 41:
                        result = FiscalErrorMK.ERR_INCORRECT_BC_41;
                        break;
                    case 42:
                        result = FiscalErrorMK.ERR_ZERO_BC_42;
                        break;
                    case 43:
                        result = FiscalErrorMK.ERR_WEIGH_BC_43;
                        break;
                    case 44:
                        result = FiscalErrorMK.ERR_PLU_BC_NOTFOUND_44;
                        break;
                    case 45:
                        result = FiscalErrorMK.ERR_PLU_BC_EXIST_45;
                        break;
                    case 61:
                        result = FiscalErrorMK.ERR_MMC_INCORRECT_61;
                        break;
                    case 66:
                        result = FiscalErrorMK.ERR_INCORRECT_PASSWORD_66;
                        break;
                    case 70:
                        result = FiscalErrorMK.ERR_FM_NOT_EXIST_70;
                        break;
                    case 71:
                        result = FiscalErrorMK.ERR_FM_INCORRECT_DATA_71;
                        break;
                    case 72:
                        result = FiscalErrorMK.ERR_FM_WRITERECORD_72;
                        break;
                    case 79:
                        result = FiscalErrorMK.ERR_DR_SAME_DATE_79;
                        break;
                    case 81:
                        result = FiscalErrorMK.ERR_DR_OFL_81;
                        break;
                    case 82:
                        result = FiscalErrorMK.ERR_24HOURS_OFL_82;
                        break;
                    case 83:
                        result = FiscalErrorMK.ERR_OPER_OFL_83;
                        break;
                    case 84:
                        result = FiscalErrorMK.ERR_PLU_OFL_84;
                        break;
                    case 91:
                        result = FiscalErrorMK.ERR_DREP_NEED_91;
                        break;
                    case 92:
                        result = FiscalErrorMK.ERR_OPERREP_NEED_92;
                        break;
                    case 93:
                        result = FiscalErrorMK.ERR_PLUREP_NEED_93;
                        break;
                    case 97:
                        result = FiscalErrorMK.ERR_CANNOT_CHANGE_97;
                        break;
                    case 98:
                        result = FiscalErrorMK.ERR_SAM_NOTACTIVE_98;
                        break;
                    case 102:
                        result = FiscalErrorMK.ERR_ECR_T_TIMEOUT_102;
                        break;
                    case 107:
                        result = FiscalErrorMK.ERR_TERMINAL_SIMCARD_LOCKED_107;
                        break;
                    case 109:
                        result = FiscalErrorMK.ERR_MANUAL_TRANSFER_109;
                        break;
                    case 110:
                        result = FiscalErrorMK.ERR_TERMINAL_SIMCARD_DIFFERENT_110;
                        break;
                    case 111:
                        result = FiscalErrorMK.ERR_PASSWORD_LIMIT_111;
                        break;
                    case 118:
                        result = FiscalErrorMK.ERR_OPERATION_FORBIDDEN_118;
                        break;
                    case 123:
                        result = FiscalErrorMK.ERR_SD_CARD_WRONG_123;
                        break;
                    case 124:
                        result = FiscalErrorMK.ERR_SD_CARD_CHANGED_124;
                        break;
                    case 125:
                        result = FiscalErrorMK.ERR_SD_CARD_NOTEXIST_125;
                        break;
                    case 126:
                        result = FiscalErrorMK.ERR_SD_CARD_FULL_126;
                        break;
                    // Unlisted numbers return empty rather than a generic message, which leaves it
                    // to the caller to decide how to show an unknown code.
                    default:
                        result = string.Empty;
                        break;
                }
            }
            catch
            {
                // A failure inside the switch is swallowed and reported the same way as an unknown
                // code.
                result = string.Empty;
            }
            return result;
        }

        /// <summary>
        /// The switch does not depend on the order of the fields. This one, for code 82, is listed
        /// first but is picked only by case 82. Its text reports more than 24 hours without a Z
        /// report.
        /// </summary>
        internal static string ERR_24HOURS_OFL_82 = "Повеќе од 24 часа без Z извештај";

        /// <summary>
        /// Codes 1 to 7 cover sale and payment rules broken inside a receipt, such as paying when
        /// everything is already paid or a zero transaction.
        /// </summary>
        internal static string ERR_SALE_OVERFLOW_1 = "Обид за службено изведени за повеќе пари од тие во фиока";

        internal static string ERR_INCORRECT_TAXLINK_2 = "Обид за програмирање или продажба со невалидна даночна група";

        internal static string ERR_NO_MORE_TRANS_3 = "Обид за извршување на повеќе од допуштениот број трансакции во една сметка";

        internal static string ERR_NO_MORE_PAYMENTS_4 = "Обид за плаќање, кога се е платено";

        internal static string ERR_TRNAMOUNT_ZERO_5 = "Обид за извршување на нулта трансакција";

        internal static string ERR_BGN_PAY_6 = "Обид за продажба по започнато плаќање";

        internal static string ERR_FORBIDDEN_OPERATION_7 = "Забранета операција";

        internal static string ERR_WRONG_DATE_TIME_10 = "Обид за извршување на регистрација, без да е подесен датумот";

        /// <summary>
        /// Codes 11 to 16 report malformed numeric input: extra decimal points, extra or misplaced
        /// plus or minus signs, disallowed symbols and too many characters.
        /// </summary>
        internal static string ERR_TOO_MANY_DOTS_11 = "Внесен е повеќе од допуштениот број точки";

        internal static string ERR_TOO_MANY_PLUSMINUS_12 = "Внесен е повеќе од еден знак + или -";

        internal static string ERR_PLUSMINUS_INCORRECT_POS_13 = "Симболот '+' или '-' не е на прва позиција";

        internal static string ERR_INCORRECT_SYMBOL_14 = "Недопуштен симбол";

        internal static string ERR_TOO_MANY_DOTSYMBOLS_15 = "Повеќе од допуштениот број знаци по децималната точка";

        internal static string ERR_TOO_MANY_SYMBOLS_16 = "Внесени се повеќе од дозволениот број симболи";

        /// <summary>
        /// Codes 19 to 29 cover actions refused in the current state, such as leaving sales mode
        /// with an unfinished receipt, a disallowed key, a stock shortage or a scale communication
        /// fault.
        /// </summary>
        internal static string ERR_OPEN_BON_19 = "Обид за излез од режим на продажби при незавршена сметка";

        internal static string ERR_INCORRECT_KEY_20 = "Во дадената ситуација не е дозволен притиснатиот тастер";

        internal static string ERR_BADVALUE_ENTERED_21 = "Вредноста е вон допуштените граници";

        /// <summary>
        /// Unlike its neighbours, this text is an example sentence: a percentage and a net discount
        /// or surcharge on the same sale, or a discount with no sale.
        /// </summary>
        internal static string ERR_PLUSMINUS_IMPOSSIBLE_22 = "На пример: обид за истовремено извршување на процентен и нето попуст и/или зголемување врз една иста продажба или обид за за извршување на попуст или зголемување без продажба";

        /// <summary>
        /// This text is a short uppercase label rather than a sentence, like the one for code 111.
        /// </summary>
        internal static string ERR_IMPOSSIBLE_VOID_23 = "ЗАБРАНЕТА КОРЕК.";

        internal static string ERR_NO_SAME_TRANS_24 = "обид за извршување на повторна трансакција, која не е продажба";

        internal static string ERR_NOTOPENBON_25 = "обид за извршување на плаќање или меѓусума, без да има отворена сметка";

        internal static string ERR_PLU_NOT_ENOUGH_STO_26 = "Обид за продажба на артикал со количина, која го надмунува лагерот";

        internal static string ERR_INCORRECT_SCALES_COM_27 = "Некоректна комуникација со електронска вага";

        internal static string ERR_NOT_ENOUGH_CASH_28 = "Ако сумата од сторно сметки за денот + тековната сума го надмине износот во готово во фиоката";

        internal static string ERR_EMPTY_NAME_29 = "Обид за продажба на артикал без внесено име";

        /// <summary>
        /// Codes 41 to 45 concern barcodes: a wrong checksum, a zero barcode, weight barcodes, and
        /// barcodes that are not programmed or already programmed.
        /// </summary>
        internal static string ERR_INCORRECT_BC_41 = "Некоректен баркод (грешна контролна сума)";

        internal static string ERR_ZERO_BC_42 = "Обид за продажба со нулти баркод";

        internal static string ERR_WEIGH_BC_43 = "Обид за програмирање на тежински баркод";

        internal static string ERR_PLU_BC_NOTFOUND_44 = "Обид за продажба со непрограмиран баркод";

        internal static string ERR_PLU_BC_EXIST_45 = "Обид за програмирање на веќе постоечки баркод";

        internal static string ERR_MMC_INCORRECT_61 = "Обид за работа со ЕКТ, кој не одговара на барањата";

        internal static string ERR_INCORRECT_PASSWORD_66 = "Некоректна лозинка";

        /// <summary>
        /// Codes 70 to 72 concern the fiscal memory: it is absent, it holds incorrect data, or
        /// writing a record failed.
        /// </summary>
        internal static string ERR_FM_NOT_EXIST_70 = "Нема фискална меморија";

        internal static string ERR_FM_INCORRECT_DATA_71 = "Некоректни податоци во ФМ или сменета ФМ, без да е нулиран ФУ";

        internal static string ERR_FM_WRITERECORD_72 = "!!! Грешка при запис во ФМ !!!";

        /// <summary>
        /// Codes 79 to 84 concern daily Z reports and report capacity. Code 79 comes when the
        /// device date equals the date of the last record in fiscal memory.
        /// </summary>
        internal static string ERR_DR_SAME_DATE_79 = "Обид за печатење на дневен Z извештај кога тековната дата на ФУ се совпаѓа со датата на последниот записан во ФМ";

        internal static string ERR_DR_OFL_81 = "Дневниот финансов извештај е преполнет";

        internal static string ERR_OPER_OFL_83 = "Извештајот по оператори е преполнет";

        internal static string ERR_PLU_OFL_84 = "Извештајот по артикли е преполнет";

        /// <summary>
        /// Codes 91 to 93 report that the daily financial, per-operator or per-item report has not
        /// been zeroed.
        /// </summary>
        internal static string ERR_DREP_NEED_91 = "Не е нулиран дневниот финансов извештај";

        internal static string ERR_OPERREP_NEED_92 = "Не е нулиран извештајот по оператори";

        internal static string ERR_PLUREP_NEED_93 = "Не е нулиран izve[tajoт по артикли";

        internal static string ERR_CANNOT_CHANGE_97 = "Не може да се препрограмира тоа поле";

        internal static string ERR_SAM_NOTACTIVE_98 = "Крипто картата откажува потпис поради истечен рок на активност";

        /// <summary>
        /// Codes 102 to 111 cover the link between the device processor and its modem, the SIM
        /// card, a limit of 240 hours since the last successful data send, and the password limit.
        /// </summary>
        internal static string ERR_ECR_T_TIMEOUT_102 = "Нарушена комуникација меѓу процесорот на ФУ и модемот";

        internal static string ERR_TERMINAL_SIMCARD_LOCKED_107 = "SIM картата е заклучена.";

        internal static string ERR_MANUAL_TRANSFER_109 = "Поминати се 240 часа или повеќе од последното успешно испраќање на податоци.";

        internal static string ERR_TERMINAL_SIMCARD_DIFFERENT_110 = "Сменета SIM карта";

        internal static string ERR_PASSWORD_LIMIT_111 = "ГРЕШНА ЛОЗИНКА";

        internal static string ERR_OPERATION_FORBIDDEN_118 = "Забранета операција";

        /// <summary>
        /// Codes 123 to 126 report problems with the card that the field names call SD_CARD (ЕКТ in
        /// the texts): it is wrong, not recognised, missing on a registered device, or near full.
        /// </summary>
        internal static string ERR_SD_CARD_WRONG_123 = "Обид за работа со ЕКТ,кој не одговара на барањата, евентуално ЕКТ кој е активиран на друг ФУ";

        internal static string ERR_SD_CARD_CHANGED_124 = "ФУ не го распознава поставениот ЕКТ";

        internal static string ERR_SD_CARD_NOTEXIST_125 = "Ако ФУ е регистиран, не може да работи без ЕКТ (нема ЕКТ)";

        internal static string ERR_SD_CARD_FULL_126 = "ЕКТ е близу до преполнување или е преплнет. Треба да се замени.";
    }
}
