/*
 * Two Back overloads take a DataSet and a BackCollection, and the second one also takes a list of
 * PaymentInfo.
 */
using System.CodeDom.Compiler;
using System.Web.Services;
using Albeno.Pos.Configuration;
namespace Albeno.Pos.Hosts;

using System.Collections.Generic;



internal interface IBackOfficeDataAdapter {

        void Back(System.Data.DataSet ds, BackCollection backs);

        void Back(System.Data.DataSet ds, BackCollection backs, IList<PaymentInfo> payments);

    }
