/*
 * Builds a set-points request from a multiplier, a discount performer buffer, and the bill total,
 * total amount and rounding amount. The request can then be read back either as an object or as a
 * serialized string.
 */
using Albeno.Pos.Discounts;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Hosts;
using Albeno.Commons;
using System.Windows.Forms;

using Albeno.StartLife;
using Albeno.StartLife.Members;

namespace Albeno.Pos.StartLife
{
    internal interface ISetPointsRequestBuilder
    { 
        void SetPointsRequest(int multiply, IGetBufferDiscountPerformerParameter buffer, decimal billtotal, decimal totalamount, decimal roundamount);
        LifeStartSetPointsRequest GetSetPointsRequest();
        string GetSetPointsRequestSerialized();
    }
}
