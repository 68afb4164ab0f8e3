/*
 * A single retrieval action that reports its outcome as an Errors value.
 */
namespace Albeno.Pos.Devices {
    internal interface ILogRetriever {
        Errors Retrieve();
    }
}
