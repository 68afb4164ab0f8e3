using System;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Forms
{
	// The dialog's result kinds and the partner data it hands on, apart from the form in Partners.cs
	// (which needs the main form Master), so the data layer builds without the dialog.
	internal partial class Partners
	{
		public enum ResultStatusType
		{
			Cancel,
			AcceptDefault,
			AcceptOther
		}
	}

	class PartnerInfo
	{
		private long taxid;
		private IPartnerProxyBuyersHelper partnerProxyBuyersHelper;
		private bool isExemptVat;
        private string name = string.Empty;
        private string address = string.Empty;
        private string zipcode = string.Empty;
        private string city = string.Empty;
		private DateTime datedue = DateTime.MinValue;
		private string exemptFromVatSType = string.Empty;
		private string tic = string.Empty;

		internal PartnerInfo()
		{
			// Fields stay empty strings rather than null; taxid 0 and no buyers helper mean no
			// partner details.
			name = String.Empty;
            address = String.Empty;
            zipcode = String.Empty;
            city = String.Empty;
			taxid = 0;
			exemptFromVatSType = String.Empty;
			tic = String.Empty;
			partnerProxyBuyersHelper = null;
			isExemptVat = false;
		}

		internal PartnerInfo(string name, string address, string zipcode, string city, long taxid, string exemptFromVatSType, bool isExemptVat)
		{
			this.name = name;
			this.address = address;
			this.zipcode = zipcode;
			this.city = city;
			this.taxid = taxid;
			this.exemptFromVatSType = exemptFromVatSType;
			this.isExemptVat = isExemptVat;
		}

		internal PartnerInfo(PartnersProxy partnersProxy)
		{
            // Without partner details only TIC and the buyers helper are filled; other fields keep
            // their empty defaults.
            if (partnersProxy.PartnersResultProxy.Result.PartnerInfo != null)
            {
                name = (string.IsNullOrEmpty(partnersProxy.PartnersResultProxy.Result.PartnerInfo.Name)) ? (string.Empty) : (partnersProxy.PartnersResultProxy.Result.PartnerInfo.Name);
                address = (string.IsNullOrEmpty(partnersProxy.PartnersResultProxy.Result.PartnerInfo.Address)) ? (string.Empty) : (partnersProxy.PartnersResultProxy.Result.PartnerInfo.Address);
                zipcode = (string.IsNullOrEmpty(partnersProxy.PartnersResultProxy.Result.PartnerInfo.ZipCode)) ? (string.Empty) : (partnersProxy.PartnersResultProxy.Result.PartnerInfo.ZipCode);
                city = (string.IsNullOrEmpty(partnersProxy.PartnersResultProxy.Result.PartnerInfo.City)) ? (string.Empty) : (partnersProxy.PartnersResultProxy.Result.PartnerInfo.City);
                taxid = partnersProxy.PartnersResultProxy.Result.PartnerInfo.TAX_ID;
                exemptFromVatSType = (string.IsNullOrEmpty(partnersProxy.PartnersResultProxy.Result.PartnerInfo.ExemptFromVats)) ? (string.Empty) : (partnersProxy.PartnersResultProxy.Result.PartnerInfo.ExemptFromVats);  
                // Failures reading the exemption flag or due date fall back to false and
                // DateTime.MinValue.
                try { isExemptVat = partnersProxy.PartnersResultProxy.Result.PartnerInfo.IsExemptVat; }
                catch { isExemptVat = false; }
                try { datedue = partnersProxy.PartnersResultProxy.Result.PartnerInfo.DateDue; }
                catch { datedue = DateTime.MinValue; }
            }
			try
			{
				// TIC is the third comma-separated field of the comment; fewer fields or a null
				// comment give an empty string.
				tic = partnersProxy.Comment.Split(new char[] { ',' })[2];
			}
			catch
			{
				tic = string.Empty;
			}
			try
			{
				// Any failure building the buyers helper leaves it null, so callers must check for
				// null.
				partnerProxyBuyersHelper=new PartnerProxyBuyersHelper(partnersProxy.BuyerId, partnersProxy.BuyerCostCenterId);
			}
			catch 
			{ 
				partnerProxyBuyersHelper=null;
			}
		}

		internal string Address
		{
			get { return address; }
		}

		internal string ZipCode
		{
			get { return zipcode; }
		}

		internal string City
		{
			get { return city; }
		}

		internal long TAX_ID
		{
			get { return taxid; }
		}

		internal string Name
		{
			get { return name; }
		}

		internal DateTime DateDue
		{
			get { return datedue; }
			set { datedue = value; }
		}

		internal string ExemptFromVats
		{ 
			get { return exemptFromVatSType; } 
			set { exemptFromVatSType = value; }
		}

		internal string TIC
		{
			get { return tic; }
			set {tic=value; }
		}

		internal IPartnerProxyBuyersHelper PartnerProxyBuyersHelper
		{
			get { return partnerProxyBuyersHelper; }
			set { partnerProxyBuyersHelper = value; }
		}

		internal bool IsExemptVat
		{
			get{ return isExemptVat; }
			set{ isExemptVat = value; }
		}
	}
}
