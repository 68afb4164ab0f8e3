using System.Collections.Generic;

namespace Albeno.Pos
{
    internal class BacksDocumentsSelect
    {
        private IList<string> list;

        internal BacksDocumentsSelect(IList<string> list)
        {
            this.list = list;
        }

        /// <summary>
        /// A single configured type is returned without a dialog; when the chooser ends with
        /// Cancel the result is null.
        /// </summary>
        internal string GetDocument()
        {
            if (list.Count == 1)
            {
                return list[0];
            }

            Albeno.Pos.UI.Forms.GenericDocumentChoice form = new UI.Forms.GenericDocumentChoice(564, list);
            form.ShowDialog();

            if (form.Result == UI.Forms.ThreeStateResultType.Cancel)
            {
                return null;
            }

            return form.SelectedCode;
        }
    }
}
