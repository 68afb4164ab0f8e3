/*
 * Base for fiscal device classes, giving overridable defaults: a paper width of 30 and no
 * reordering of draft item collections.
 */
using Albeno.Pos;

namespace Albeno.Pos.Devices
{
	public abstract class FiscalBase
	{
		public virtual int PaperWidth
        {
            get
            {
		        return 30;
            }
        }

        public virtual DraftItemCollectionReorderType GetDraftItemCollectionReorderType
        {
            get
            {
                return DraftItemCollectionReorderType.None;
            }
        }
	}
}
