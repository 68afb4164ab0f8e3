// Stand-in host of the internal loyalty-card web service, not part of the product: a WCF service
// (binary message encoding over HTTP, as 034 LoyaltyCardHelperUtil.LoyaltyCardHelper calls it) with
// the operations the client uses, each answered by 029's back end, Albeno.LoyaltyCard.Implementation,
// which runs its stored procedures against the SQL Server the appSettings SqlServer, SqlBaza, Username
// and Password name (the SQL Server stand-in here).
// Run: StandIns.Services.exe LoyaltyCardService PORT   (address http://127.0.0.1:PORT/LoyaltyCardService.svc)
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Albeno.LoyaltyCard;
using LoyaltyCardHelperUtil;

namespace StandIns.Services
{
    [ServiceContract(Name = "ILoyaltyCardService", Namespace = "http://tempuri.org/")]
    public interface ILoyaltyCardService
    {
        [OperationContract(Action = "http://tempuri.org/ILoyaltyCardService/GetCardInfo2", ReplyAction = "http://tempuri.org/ILoyaltyCardService/GetCardInfo2Response")]
        LoyaltyCardInfo GetCardInfo2(int sifraPreduzeca, int jezik_id, string searchCard, int? fk_orgjed);

        [OperationContract(Action = "http://tempuri.org/ILoyaltyCardService/GetSetVoucherInfo2", ReplyAction = "http://tempuri.org/ILoyaltyCardService/GetSetVoucherInfo2Response")]
        VoucherStatusInfo GetSetVoucherInfo2(int sifraPreduzeca, int jezik_id, string voucher, VoucherStatusType? voucherStatus, string card, int? fk_oj, int? brojkase, int? fk_kasir, Guid? id_racuna, bool revertToActive);

        [OperationContract(Action = "http://tempuri.org/ILoyaltyCardService/SetTransaction2", ReplyAction = "http://tempuri.org/ILoyaltyCardService/SetTransaction2Response")]
        LoyaltyCardInfo SetTransaction2(int sifraPreduzeca, int jezik_id, SetTransactionOnLine sto);

        [OperationContract(Action = "http://tempuri.org/ILoyaltyCardService/SetTransactionRetry2", ReplyAction = "http://tempuri.org/ILoyaltyCardService/SetTransactionRetry2Response")]
        LoyaltyCardInfo SetTransactionRetry2(int sifraPreduzeca, int jezik_id, SetTransactionOnLineRetry sto);

        [OperationContract(Action = "http://tempuri.org/ILoyaltyCardService/GetSetVoucherInfoLite2", ReplyAction = "http://tempuri.org/ILoyaltyCardService/GetSetVoucherInfoLite2Response")]
        VoucherStatusInfo GetSetVoucherInfoLite2(int sifraPreduzeca, int jezik_id, string voucher, VoucherStatusType? voucherStatus, int? fk_oj, int? brojkase, int? fk_kasir, bool revertToActive);
    }

    public class LoyaltyCardService : MarshalByRefObject, IDisposable
    {
        /// <summary>One call, answered by the back end in its application (not web) mode.</summary>
        public class Operations : ILoyaltyCardService
        {
            private static Implementation Backend()
            {
                var remote = OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
                return new Implementation(false, remote == null ? null : remote.Address);
            }

            public LoyaltyCardInfo GetCardInfo2(int sifraPreduzeca, int jezik_id, string searchCard, int? fk_orgjed)
            {
                return Backend().GetCardInfo(sifraPreduzeca, jezik_id, searchCard, fk_orgjed ?? 0);
            }

            public VoucherStatusInfo GetSetVoucherInfo2(int sifraPreduzeca, int jezik_id, string voucher, VoucherStatusType? voucherStatus, string card, int? fk_oj, int? brojkase, int? fk_kasir, Guid? id_racuna, bool revertToActive)
            {
                return Backend().GetSetVoucherInfo(sifraPreduzeca, jezik_id, voucher, voucherStatus, card, fk_oj, brojkase, fk_kasir, id_racuna, revertToActive);
            }

            public LoyaltyCardInfo SetTransaction2(int sifraPreduzeca, int jezik_id, SetTransactionOnLine sto)
            {
                return Backend().SetTransaction(sifraPreduzeca, jezik_id, sto);
            }

            public LoyaltyCardInfo SetTransactionRetry2(int sifraPreduzeca, int jezik_id, SetTransactionOnLineRetry sto)
            {
                return Backend().SetTransactionRetry(sifraPreduzeca, jezik_id, sto);
            }

            public VoucherStatusInfo GetSetVoucherInfoLite2(int sifraPreduzeca, int jezik_id, string voucher, VoucherStatusType? voucherStatus, int? fk_oj, int? brojkase, int? fk_kasir, bool revertToActive)
            {
                return Backend().GetSetVoucherInfoLite(sifraPreduzeca, jezik_id, voucher, voucherStatus, fk_oj, brojkase, fk_kasir, revertToActive);
            }
        }

        private readonly ServiceHost host;

        public LoyaltyCardService(int port)
        {
            host = new ServiceHost(typeof(Operations), new Uri("http://127.0.0.1:" + port + "/LoyaltyCardService.svc"));
            host.AddServiceEndpoint(typeof(ILoyaltyCardService), new CustomBinding(new BinaryMessageEncodingBindingElement(), new HttpTransportBindingElement()), "");
            // Mono's ServiceHost.Open leaves an ambient transaction scope on the thread that opens it,
            // which later SQL connections of that thread would join; open it on a thread of its own.
            var opening = new System.Threading.Thread(() => host.Open());
            opening.Start();
            opening.Join();
        }

        public void Dispose()
        {
            host.Close();
        }

        public static int Run(string[] args)
        {
            using (new LoyaltyCardService(int.Parse(args[0])))
            {
                Console.WriteLine("Loyalty card service on http://127.0.0.1:" + args[0] + "/LoyaltyCardService.svc; Enter stops it");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
