#pragma warning disable 1591

namespace IxdaTia.KlijentIIS {
    using LoyaltyCardHelperUtil;
    
    
    /// <summary>
    /// Klasa koja omogucava komunikaciju sa webm servisom
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    internal class LoyaltyCardServiceClient : System.ServiceModel.ClientBase<ILoyaltyCardService>, ILoyaltyCardService {
        
        public LoyaltyCardServiceClient() {
        }
        
        public LoyaltyCardServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public LoyaltyCardServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LoyaltyCardServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LoyaltyCardServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public LoyaltyCardHelperUtil.LoyaltyCardInfo GetCardInfo(string searchCard, System.Nullable<int> fk_orgjed) {
            return base.Channel.GetCardInfo(searchCard, fk_orgjed);
        }
        
        public LoyaltyCardHelperUtil.VoucherStatusInfo GetSetVoucherInfo(string voucher, System.Nullable<LoyaltyCardHelperUtil.VoucherStatusType> voucherStatus, string card, System.Nullable<int> fk_oj, System.Nullable<int> brojkase, System.Nullable<int> fk_kasir, System.Nullable<System.Guid> id_racuna, bool revertToActive) {
            return base.Channel.GetSetVoucherInfo(voucher, voucherStatus, card, fk_oj, brojkase, fk_kasir, id_racuna, revertToActive);
        }
        
        public LoyaltyCardHelperUtil.LoyaltyCardInfo SetTransaction(LoyaltyCardHelperUtil.SetTransactionOnLine sto) {
            return base.Channel.SetTransaction(sto);
        }
        
        public LoyaltyCardHelperUtil.LoyaltyCardInfo SetTransactionRetry(LoyaltyCardHelperUtil.SetTransactionOnLineRetry sto) {
            return base.Channel.SetTransactionRetry(sto);
        }
        
        public LoyaltyCardHelperUtil.VoucherStatusInfo GetSetVoucherInfoLite(string voucher, System.Nullable<LoyaltyCardHelperUtil.VoucherStatusType> voucherStatus, System.Nullable<int> fk_oj, System.Nullable<int> brojkase, System.Nullable<int> fk_kasir, bool revertToActive) {
            return base.Channel.GetSetVoucherInfoLite(voucher, voucherStatus, fk_oj, brojkase, fk_kasir, revertToActive);
        }
        
        public LoyaltyCardHelperUtil.LoyaltyCardInfo GetCardInfo2(int sifraPreduzeca, int jezik_id, string searchCard, System.Nullable<int> fk_orgjed) {
            return base.Channel.GetCardInfo2(sifraPreduzeca, jezik_id, searchCard, fk_orgjed);
        }
        
        public LoyaltyCardHelperUtil.VoucherStatusInfo GetSetVoucherInfo2(int sifraPreduzeca, int jezik_id, string voucher, System.Nullable<LoyaltyCardHelperUtil.VoucherStatusType> voucherStatus, string card, System.Nullable<int> fk_oj, System.Nullable<int> brojkase, System.Nullable<int> fk_kasir, System.Nullable<System.Guid> id_racuna, bool revertToActive) {
            return base.Channel.GetSetVoucherInfo2(sifraPreduzeca, jezik_id, voucher, voucherStatus, card, fk_oj, brojkase, fk_kasir, id_racuna, revertToActive);
        }
        
        public LoyaltyCardHelperUtil.LoyaltyCardInfo SetTransaction2(int sifraPreduzeca, int jezik_id, LoyaltyCardHelperUtil.SetTransactionOnLine sto) {
            return base.Channel.SetTransaction2(sifraPreduzeca, jezik_id, sto);
        }
        
        public LoyaltyCardHelperUtil.LoyaltyCardInfo SetTransactionRetry2(int sifraPreduzeca, int jezik_id, LoyaltyCardHelperUtil.SetTransactionOnLineRetry sto) {
            return base.Channel.SetTransactionRetry2(sifraPreduzeca, jezik_id, sto);
        }
        
        public LoyaltyCardHelperUtil.VoucherStatusInfo GetSetVoucherInfoLite2(int sifraPreduzeca, int jezik_id, string voucher, System.Nullable<LoyaltyCardHelperUtil.VoucherStatusType> voucherStatus, System.Nullable<int> fk_oj, System.Nullable<int> brojkase, System.Nullable<int> fk_kasir, bool revertToActive) {
            return base.Channel.GetSetVoucherInfoLite2(sifraPreduzeca, jezik_id, voucher, voucherStatus, fk_oj, brojkase, fk_kasir, revertToActive);
        }
    }
}
#pragma warning restore 1591
