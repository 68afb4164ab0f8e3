/*
 * Result of turning a PDF into base64: the text goes in Data, or the failure text goes in
 * MessageError.
 */
namespace VR_API.CLASS_OBJECT
{
    public class MemoryStreamError
    {
        public string MessageError { get; set; }
        public string Data { get; set; }
    }
}
