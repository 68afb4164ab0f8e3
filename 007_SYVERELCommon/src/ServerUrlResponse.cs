/*
 * Lists the available environments, each with name, url, description and environmentName,
 * alongside BaseResponse's status fields.
 */
using System.Collections.Generic;

namespace SYVEREL.Common
{
    public class EnvironmentTaxCore
    {
        public string name { get; set; }
        public string url { get; set; }
        public string description { get; set; }
        public string environmentName { get; set; }
    }

    public class EnvironmentsTaxCore: BaseResponse
    {
        public List<EnvironmentTaxCore> environments { get; set; }
    }
}
