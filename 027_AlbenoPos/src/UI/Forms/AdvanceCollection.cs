using System;
using System.Collections;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// An advance payment the cashier picked from the partner's advances (its row of the search
    /// result).
    /// </summary>
    internal class Advance
    {
        public Advance(long id, decimal amount, decimal vat, string document, DateTime date, string name, bool selected, int ptr, string idDocument)
        {
            Id = id;
            Amount = amount;
            Vat = vat;
            Document = document;
            Date = date;
            Name = name;
            Selected = selected;
            Ptr = ptr;
            IdDocument = idDocument;
        }

        public long Id { get; }
        public decimal Amount { get; }
        public decimal Vat { get; }
        public string Document { get; }
        public DateTime Date { get; }
        public string Name { get; }
        public bool Selected { get; }
        public int Ptr { get; }
        public string IdDocument { get; }
    }

    /// <summary>
    /// The picked advances; Calculate sums their amounts into Total and their VAT into TotalPDV.
    /// </summary>
    internal class AdvanceCollection : CollectionBase
    {
        public decimal Total { get; private set; }

        public decimal TotalPDV { get; private set; }

        /// <summary>
        /// The picked advances' document ids, comma-separated, for the request that closes them.
        /// </summary>
        public string GetIdDocumentsRequestDelimiter
        {
            get
            {
                string[] ids = new string[List.Count];
                for (int i = 0; i < List.Count; i++)
                {
                    ids[i] = ((Advance)List[i]).IdDocument;
                }
                return string.Join(",", ids);
            }
        }

        public void Add(Advance advance)
        {
            List.Add(advance);
        }

        public void Calculate()
        {
            Total = 0;
            TotalPDV = 0;
            foreach (Advance advance in List)
            {
                Total += advance.Amount;
                TotalPDV += advance.Vat;
            }
        }
    }
}
