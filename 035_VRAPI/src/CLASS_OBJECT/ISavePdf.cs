/*
 * Declares a single save operation that reports its outcome as a VReceiptError.
 */
using VR_API.ENUM;

namespace VR_API.CLASS_OBJECT
{
    public interface ISavePdf
    {
        VReceiptError Save();
    }
}
