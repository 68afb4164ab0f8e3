/*
 * Manager whose Get returns null on every call, so callers receive no document.
 */
namespace Albeno.Pos
{
    internal class BacksManagerReceipt : IBacksManager
    {
        public BacksDocumentManager Get()
        {
            return null;
        }
    }
}
