/*
 * Derives a VAT-exemption flag, a TIC text and an empty-row flag from either of two partner
 * sources. Both constructors start from not exempt with an empty TIC. Only the PartnerInfo path
 * sets AddEmptyRow to true, so objects built from a PartnersProxy report false.
 */
using System;
using Albeno.Pos.Configuration;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    /// <summary>
    /// klasa koja kapsulira sve parametre za ispis tekscih pozicija u fisalnom racunu
    /// </summary>
    class EndOfReceiptFooterTextParamWrapper
    {
        #region Variable

        private bool isExemptVat;

        private string tic;

        private bool addEmptyRow;

        #endregion

        #region Constructors

        internal EndOfReceiptFooterTextParamWrapper(PartnerInfo partnerInfo)
        {
            this.isExemptVat = false;
            this.tic = string.Empty;
            this.addEmptyRow = true;

            if (partnerInfo != null)
            {
                if (partnerInfo.IsExemptVat)
                {
                    this.isExemptVat = true;

                    // A VAT-exempt partner with a null or empty TIC still counts as exempt, and
                    // TIC then stays empty.
                    if (!string.IsNullOrEmpty(partnerInfo.TIC))
                    {
                        this.tic = partnerInfo.TIC;
                    }
                }
            }
        }

        /// <summary>
        /// klasa koju obavezno moramo proslediti
        /// </summary>
        internal EndOfReceiptFooterTextParamWrapper(PartnersProxy partnerProxy)
        {
            this.isExemptVat = false;
            this.tic = string.Empty;

            if (partnerProxy != null)
            {
                // Any non-empty Comment marks the partner exempt, before the comment is parsed at
                // all.
                if(!String.IsNullOrEmpty(partnerProxy.Comment))
                {
                    this.isExemptVat = true;
                    try
                    {
                        
                        string partnerComent = partnerProxy.Comment;
                        string[] words = partnerComent.Split(',');
                        // Takes the third comma-separated field, so a Comment of "a,b,123" gives
                        // TagID + ":123". With fewer than three fields the index throws and the
                        // empty catch swallows it, which leaves the partner exempt with an empty
                        // TIC.
                        this.tic = TextBoxInputEmbassyTags.TagID + ":" + words[2];
                    }
                    catch
                    {
                    }
                }
            }
        }

        #endregion

        #region Properties

        internal bool IsExemptVat
        {
            get
            {
                return this.isExemptVat;
            }
        }

        internal string TIC
        {
            get
            {
                return this.tic;
            }
        }

        internal bool AddEmptyRow
        {
            get
            {
                return this.addEmptyRow;
            }
        }

        #endregion
    }
}
