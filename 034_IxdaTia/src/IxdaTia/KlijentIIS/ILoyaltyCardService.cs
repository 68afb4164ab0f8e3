namespace IxdaTia.KlijentIIS {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="KlijentIIS.ILoyaltyCardService")]
    internal interface ILoyaltyCardService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoyaltyCardService/GetCardInfo", ReplyAction="http://tempuri.org/ILoyaltyCardService/GetCardInfoResponse")]
        LoyaltyCardHelperUtil.LoyaltyCardInfo GetCardInfo(string searchCard, System.Nullable<int> fk_orgjed);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoyaltyCardService/GetSetVoucherInfo", ReplyAction="http://tempuri.org/ILoyaltyCardService/GetSetVoucherInfoResponse")]
        LoyaltyCardHelperUtil.VoucherStatusInfo GetSetVoucherInfo(string voucher, System.Nullable<LoyaltyCardHelperUtil.VoucherStatusType> voucherStatus, string card, System.Nullable<int> fk_oj, System.Nullable<int> brojkase, System.Nullable<int> fk_kasir, System.Nullable<System.Guid> id_racuna, bool revertToActive);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoyaltyCardService/SetTransaction", ReplyAction="http://tempuri.org/ILoyaltyCardService/SetTransactionResponse")]
        LoyaltyCardHelperUtil.LoyaltyCardInfo SetTransaction(LoyaltyCardHelperUtil.SetTransactionOnLine sto);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoyaltyCardService/SetTransactionRetry", ReplyAction="http://tempuri.org/ILoyaltyCardService/SetTransactionRetryResponse")]
        LoyaltyCardHelperUtil.LoyaltyCardInfo SetTransactionRetry(LoyaltyCardHelperUtil.SetTransactionOnLineRetry sto);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoyaltyCardService/GetSetVoucherInfoLite", ReplyAction="http://tempuri.org/ILoyaltyCardService/GetSetVoucherInfoLiteResponse")]
        LoyaltyCardHelperUtil.VoucherStatusInfo GetSetVoucherInfoLite(string voucher, System.Nullable<LoyaltyCardHelperUtil.VoucherStatusType> voucherStatus, System.Nullable<int> fk_oj, System.Nullable<int> brojkase, System.Nullable<int> fk_kasir, bool revertToActive);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILoyaltyCardService/GetCardInfo2", ReplyAction="http://tempuri.org/ILoyaltyCardService/GetCardInfo2Response")]
        LoyaltyCardHelperUtil.LoyaltyCardInfo GetCardInfo2(int sifraPreduzeca, int jezik_id, string searchCard, System.Nullable<int> fk_orgjed);

        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/ILoyaltyCardService/GetSetVoucherInfo2", ReplyAction = "http://tempuri.org/ILoyaltyCardService/GetSetVoucherInfo2Response")]
        LoyaltyCardHelperUtil.VoucherStatusInfo GetSetVoucherInfo2(int sifraPreduzeca, int jezik_id, string voucher, System.Nullable<LoyaltyCardHelperUtil.VoucherStatusType> voucherStatus, string card, System.Nullable<int> fk_oj, System.Nullable<int> brojkase, System.Nullable<int> fk_kasir, System.Nullable<System.Guid> id_racuna, bool revertToActive);

        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/ILoyaltyCardService/SetTransaction2", ReplyAction = "http://tempuri.org/ILoyaltyCardService/SetTransaction2Response")]
        LoyaltyCardHelperUtil.LoyaltyCardInfo SetTransaction2(int sifraPreduzeca, int jezik_id, LoyaltyCardHelperUtil.SetTransactionOnLine sto);

        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/ILoyaltyCardService/SetTransactionRetry2", ReplyAction = "http://tempuri.org/ILoyaltyCardService/SetTransactionRetry2Response")]
        LoyaltyCardHelperUtil.LoyaltyCardInfo SetTransactionRetry2(int sifraPreduzeca, int jezik_id, LoyaltyCardHelperUtil.SetTransactionOnLineRetry sto);

        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/ILoyaltyCardService/GetSetVoucherInfoLite2", ReplyAction = "http://tempuri.org/ILoyaltyCardService/GetSetVoucherInfoLite2Response")]
        LoyaltyCardHelperUtil.VoucherStatusInfo GetSetVoucherInfoLite2(int sifraPreduzeca, int jezik_id, string voucher, System.Nullable<LoyaltyCardHelperUtil.VoucherStatusType> voucherStatus, System.Nullable<int> fk_oj, System.Nullable<int> brojkase, System.Nullable<int> fk_kasir, bool revertToActive);
    }
}
