/*
 * Defines tax rate groups in two forms: int-category shapes (TaxRateGroup, TaxCategory) and SDC
 * shapes whose categoryType is an enum written by name. The SDC constructors convert one form into
 * the other, group by group and category by category. The All variants add category and rate IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SYVEREL.Common
{
    public class TaxRatesTaxCore : BaseResponse
    {
        public TaxRateGroup currentTaxRates { get; set; }
        public List<TaxRateGroup> allTaxRates { get; set; }
    }

    public class TaxRateGroup
    {
        public DateTime validFrom { get; set; }
        public int groupId { get; set; }
        public List<TaxCategory> taxCategories { get; set; }
    }

    public class TaxCategory
    {
        public string name { get; set; }
        public int categoryType { get; set; }
        public List<TaxRate> taxRates { get; set; }
        public int orderId { get; set; }
    }


    public class TaxRateGroupSDC
    {
        public TaxRateGroupSDC()
        {
            taxCategories = new List<TaxCategorySDC>();
        }

        public TaxRateGroupSDC(TaxRateGroup tg)
        {
            validFrom = tg.validFrom;
            groupId = tg.groupId;
            // Each category is converted through the TaxCategorySDC constructor; a null tg or null
            // taxCategories throws here.
            taxCategories = tg.taxCategories.Select(p => new TaxCategorySDC(p)).ToList();
        }

        public DateTime validFrom { get; set; }
        public int groupId { get; set; }
        public List<TaxCategorySDC> taxCategories { get; set; }

    }

    public class TaxCategorySDC
    {
        public TaxCategorySDC()
        {
            taxRates = new List<TaxRate>();
        }

        public TaxCategorySDC(TaxCategory tc)
        {
            name = tc.name;
            orderId = tc.orderId;
            // Shares the same list instance with the source category, so changes to one list show
            // in both.
            taxRates = tc.taxRates;
            // The cast never fails: an int with no matching CategoryTypeEnum member is kept as
            // that number.
            categoryType = (CategoryTypeEnum)tc.categoryType;
        }

        public string name { get; set; }
        /// <summary>
        /// Written as the member name and required in JSON, so deserialization throws when it is
        /// missing.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [JsonRequired]
        public CategoryTypeEnum categoryType { get; set; }
        public List<TaxRate> taxRates { get; set; }
        public int orderId { get; set; }
    }

    public class TaxRate
    {
        public decimal rate { get; set; }
        public string label { get; set; }
    }

    public class TaxRateGroupAll
    {
        public DateTime validFrom { get; set; }
        public int groupId { get; set; }
        public List<TaxCategoryAll> taxCategories { get; set; }
    }

    public class TaxCategoryAll
    {
        public int categoryId { get; set; }
        public string name { get; set; }
        public int categoryType { get; set; }
        public List<TaxRateAll> taxRates { get; set; }
        public int orderId { get; set; }

    }

    public class TaxRateAll : TaxRate
    { 
        public int rateId { get; set; }
    }

}
