/*
 * Asks the cashier which packaging ("covers") to charge for the items on a receipt. GetCovers
 * clears its two dictionaries, then scans the receipt items. It adds up counts per primary cover
 * id and records the secondary cover paired with each primary cover. If any cover was found and
 * the Permit prompt is not confirmed, it opens the Packaging form on those dictionaries and
 * returns the form's cover items. In every other case it returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Albeno.Pos
{
    internal class PackagingDialog : IPackaging
    {
        private Hosts.Host host;
        private IWin32Window owner;
        private int confirmPackagingStringId = 856;
        private int secondaryPackagingStringId = 860;

        /// <summary>
        /// Maps a primary cover id to its secondary cover and bulk count, and is passed to the
        /// Packaging form.
        /// </summary>
        IDictionary<int, PackagingSecondary> dictionaryPairPackaging = new Dictionary<int, PackagingSecondary>();
        /// <summary>
        /// Maps a primary cover id to the summed item count that uses it.
        /// </summary>
        IDictionary<int, decimal> coversCount = new Dictionary<int, decimal>();

        internal PackagingDialog(Hosts.Host host, IWin32Window owner)
        {
            this.host = host;
            this.owner = owner;
        }

        public void AddPackage()
        {
        }
        
        /// <summary>
        /// The cover search button is disabled for the dialog variant, while PackagingNone enables
        /// it.
        /// </summary>
        public bool ButtonSearchCoversEnabled
        {
            get { return false; }
        }
        
        public IList<UI.Forms.CoverItems> GetCovers(ReceiptItemCollection receiptItems)
        {
            // Both dictionaries are cleared so that each call reflects only the receipt passed in.
            coversCount.Clear();
            dictionaryPairPackaging.Clear();
            IList<UI.Forms.CoverItems> L_coversItem = new List<UI.Forms.CoverItems>();

            foreach (ReceiptItem ri in receiptItems) //fill pairs packaging collection
            {
                // ne docitavaj ambalazu na sirova naloge
                if (ri.DateUser > DateTime.MinValue)
                    continue;

                // Id 0 means the item has no primary cover, and AddPairPackages skips that case.
                int idCover = 0;
                int secondaryIdCover = 0;
                decimal bulkCount = 0;
                if (ri.Record.Cover != null)   //Vadimo covere koji su dosli iz sifarnika, odnosno koji se definisu kao ambalaza prilikom kasiranja artikla
                {
                    idCover = ri.Record.Cover.Ptr;
                    AddCount(ri.Record.Cover.Ptr, ri.Count);
                }

                if (ri.Record.CoverSecondary != null)  //tier2 item
                {
                    secondaryIdCover = ri.Record.CoverSecondary.Ptr;
                    bulkCount = ri.Record.CoverSecondary.Count;
                }

                //pair packaging
                AddPairPackages(idCover, new PackagingSecondary(secondaryIdCover, bulkCount));

            }

            // The prompt and the form appear only when at least one item has a primary cover.
            if (coversCount.Count > 0)
            {
                // A true answer to the prompt returns the empty list, so the Packaging form is not
                // shown.
                if ((UI.Forms.Permit.Show(this.owner,
                           UI.Strings.List[secondaryPackagingStringId].ToUpper(), string.Empty)))
                {
                    return L_coversItem;
                }
                // The cover items are read before the using block disposes the form.
                using (UI.Forms.Packaging packaging = new UI.Forms.Packaging(host, coversCount, dictionaryPairPackaging))
                {
                    packaging.ShowDialog(owner);
                    L_coversItem = packaging.GetCoverItems;
                }
            }
            return L_coversItem;
        }

        /// <summary>
        /// Adds counts per cover id. For example, items with cover 5 and counts 2 and 3 leave 5.
        /// Any exception here is swallowed.
        /// </summary>
        private void AddCount(int idCover, decimal countCover)
        {
            try
            {
                if (coversCount.ContainsKey(idCover))
                {
                    coversCount[idCover] = coversCount[idCover] + countCover;
                }
                else
                {
                    coversCount.Add(idCover, countCover);
                }

            }
            catch
            {

            }
        }

        private void AddPairPackages(int idBase, PackagingSecondary secondary)
        {

            // Items without a primary cover never create a pair.
            if (idBase == 0)
            {
                return;
            }

            try
            {
                // The first item for a base stores its secondary even when the secondary Id is 0.
                // Later items replace it only with a secondary whose Id is above 0, so an item
                // without a secondary never erases one already recorded.
                if (dictionaryPairPackaging.ContainsKey(idBase))
                {
                    if (secondary != null && secondary.Id > 0)//ako vec postoji baza i id secondary ambalaze nije 0, tj definisan je
                    {
                        //moze se zameniti jer mozda dosadasnja nije pravavisi od vrednosti propisanih u bazi
                        dictionaryPairPackaging[idBase] = secondary;
                    }
                }
                else
                {
                    dictionaryPairPackaging.Add(idBase, secondary);
                }

            }
            catch
            {

            }
        }
    }
}
