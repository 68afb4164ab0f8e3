/*
 * Implicit values 0 to 3; None is the default.
 */
namespace Albeno.Pos.Devices {
    internal enum OnLineFiscalizeAppendDataType {
        None,
        QRCode,
        IKOF,
        JIKR

    }
}
