/*
 * Holds the settings of an extra slip tied to a bill discount: print flag, bill limit, message and
 * screen flag. It also gives a screen form of the message.
 */
using System;

namespace Albeno.Pos.Discounts
{
    internal class BillDiscountAdditionalSlip
    {
        private bool daLiStampaSlip;
        private decimal limitRacuna;
        private bool daLiPrikazNaEkranu;
        private string poruka = String.Empty;

        public BillDiscountAdditionalSlip(bool _daLiStampaSlip, decimal _limitRacuna, string _poruka, bool _daliprikaznaekranu)
        {
            this.daLiStampaSlip = _daLiStampaSlip;
            this.limitRacuna = _limitRacuna;
            this.poruka = _poruka;
            this.daLiPrikazNaEkranu = _daliprikaznaekranu;
        }

        public bool DaLiStampaSlip { get { return daLiStampaSlip; } }

        public decimal LimitRacuna { get { return limitRacuna; } }

        public string Poruka { get { return poruka; } }

        public bool DaLiPrikazNaEkranu
        {
            get { return this.daLiPrikazNaEkranu; }
        }

        /// <summary>
        /// Splits the message on the separator characters, drops empty pieces and rejoins the words
        /// with single spaces. The empty array given to TrimEnd makes it strip trailing white
        /// space, which removes the final added space. A null message makes Split throw.
        /// </summary>
        public string PorukaZaEkran
        {
            get
            {
                string s = String.Empty;

                char[] sep = new char[] { ' ', ' ' };
                string[] parse = this.poruka.Split(sep, StringSplitOptions.RemoveEmptyEntries);

                foreach (var item in parse)
                {
                    s += item.Trim() + " ";
                }

                s = s.TrimEnd(new char[] { });


                return s;
            }
        }
    }
}
