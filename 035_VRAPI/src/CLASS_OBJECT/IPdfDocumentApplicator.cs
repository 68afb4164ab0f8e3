/*
 * Declares the steps for applying document info and security, saving to a file or stream, and
 * converting to a memory stream.
 */
namespace VR_API.CLASS_OBJECT
{
    public interface IPdfDocumentApplicator
    {
        void ApplyInfo();
        void ApplySecurity();
        void Save(string fileName);
        MemoryStreamError MemorySteamConverter();
        void SaveMemoryStream(System.IO.MemoryStream ms);
    }
}
