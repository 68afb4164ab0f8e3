/*
 * Checks whether a partner may be used with a document type on TmSrb devices. The factory returns
 * the real check for TmSrb and a check that always allows otherwise. The real check looks the
 * document type up in the current sector's PartnerDocumentEmbassies list.
 */
using System;
using System.Windows.Forms;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
namespace Albeno.Pos.UI.Forms
{
    internal class PartnerDocumentEmbassiesCheck : IPartnerDocumentEmbassiesCheck
    {
        private string documentTypeCode;
        private Albeno.Pos.Hosts.Host host;
        internal PartnerDocumentEmbassiesCheck(string documentTypeCode, Host host)
        {
            this.documentTypeCode = documentTypeCode;
            this.host = host;
        }
        public Errors AllowDocumentType(PartnerInfo partnerInfo)
        {
            if (partnerInfo == null)
            {
                // A missing partner is refused at once, before the sector list is read.
                return new Errors("Podaci o partneru nisu dostupni, opcija nije dostupna.");
            }
            bool partnerExemptVat = false;
            // The match ignores case by upper-casing both sides. documentTypeCode must be
            // non-null, which the wrappers ensure by passing an empty string.
            foreach (string s in host.User.Point.Sector.PartnerDocumentEmbassies)
            {
                if (s.ToUpper() == this.documentTypeCode.ToUpper())
                {
                    partnerExemptVat = true;
                    break;
                }
            }
            // A listed document type accepts only a VAT-exempt partner.
            if (partnerExemptVat)
            {
                if (partnerInfo.IsExemptVat)
                {
                    return null;
                }
                return new Errors("Poslovni partner je u PDV sistemu." + Environment.NewLine + "Vrsta dokumenta ne podržava funkciju.");
            }
            // For an unlisted type, an exempt partner needs a positive TAX_ID and is then marked
            // non-exempt on the object itself, so callers see the change. For example, TAX_ID 0
            // returns an error, while TAX_ID 100 passes with IsExemptVat set to false.
            if (partnerInfo.IsExemptVat)
            {
                if (partnerInfo.TAX_ID <= 0)
                {
                    return new Errors("Poslovni partner nema definisan PIB." + Environment.NewLine + "Vrsta dokumenta ne podržava funkciju.");
                }
                partnerInfo.IsExemptVat = false;
            }
            return null;
        }
    }
    internal class PartnerDocumentEmbassiesNull : IPartnerDocumentEmbassiesCheck
    {
        public Errors AllowDocumentType(PartnerInfo partnerInfo)
        {
            return null;
        }
    }
    internal class PartnerDocumentEmbassiesFactory
    {
        internal IPartnerDocumentEmbassiesCheck Create(string documentTypeCode, Host host, IFiscal fiscal)
        {
            if (fiscal is TmSrb)
            {
                return new PartnerDocumentEmbassiesCheck(documentTypeCode, host);
            }
            return new PartnerDocumentEmbassiesNull();
        }
    }
}
