/*
 * Provides the fixed choices for the EFT model, each a readable name paired with a lower-case code
 * value. List builds a new four-entry list in the same order on every call. Name and Value are set
 * once by the constructor and cannot change afterwards.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal class EftModelBindableItem
    {
        private readonly string name;
        private readonly string value;

        public EftModelBindableItem(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return name; }
        }

        public string Value
        {
            get { return value; }
        }

        public static IList<EftModelBindableItem> List()
        {
            IList<EftModelBindableItem> list = new List<EftModelBindableItem>();
            list.Add(new EftModelBindableItem("Bull ECR API", "bull"));
            list.Add(new EftModelBindableItem("Asseco ECR API", "asseco"));
            list.Add(new EftModelBindableItem("BankSoft ECR API", "banksoft"));
            list.Add(new EftModelBindableItem("Dratetia ECR API", "dratetia"));
            return list;
        }
    }
}
