/*
 * Storage choice that writes nothing and returns a default VReceiptError, which reports success.
 */
namespace VR_API.CLASS_OBJECT
{
    public class SaveFileNone : ISavePdf
    {
        public VReceiptError Save()
        {
          
            return new VReceiptError();
        }
    }
}
