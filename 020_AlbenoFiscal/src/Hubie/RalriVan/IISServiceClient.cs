namespace Albeno.Fiscal.Hubie.RalriVan {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class IISServiceClient : System.ServiceModel.ClientBase<Albeno.Fiscal.Hubie.RalriVan.IIISService>, Albeno.Fiscal.Hubie.RalriVan.IIISService {
        
        public IISServiceClient() {
        }
        
        public IISServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public IISServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public IISServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public IISServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public OperationResultRegisterENU RegisterENU(int SendTimeout, bool IsTest, string CertSN, Albeno.Fiscal.Common.FiscalServiceCG.RegisterTCRRequest req) {
            return base.Channel.RegisterENU(SendTimeout, IsTest, CertSN, req);
        }
        
        public OperationResultRegisterDeposit RegisterCashDeposit(int SendTimeout, bool IsTest, string CertSN, Albeno.Fiscal.Common.FiscalServiceCG.RegisterCashDepositRequest req) {
            return base.Channel.RegisterCashDeposit(SendTimeout, IsTest, CertSN, req);
        }
        
        public OperationResultRegisterInvoice RegisterInvoice(int SendTimeout, bool IsTest, string CertSN, Albeno.Fiscal.Common.FiscalServiceCG.RegisterInvoiceRequest req) {
            return base.Channel.RegisterInvoice(SendTimeout, IsTest, CertSN, req);
        }
        
        public OperationResultBase TestCertificate(string CertSN) {
            return base.Channel.TestCertificate(CertSN);
        }
        
        public OperationResultBase CalculateIKOF(string CertSN, string IssuerTIN, System.DateTime DateTimeCreated, int InvoiceNumber, string BusiUnitCode, string TcrCode, string SoftCode, decimal TotalPrice) {
            return base.Channel.CalculateIKOF(CertSN, IssuerTIN, DateTimeCreated, InvoiceNumber, BusiUnitCode, TcrCode, SoftCode, TotalPrice);
        }
        
        public OperationResultRegisterInvoice RegisterInvoiceFromPayload(int SendTimeout, bool IsTest, string CertSN, string payload) {
            return base.Channel.RegisterInvoiceFromPayload(SendTimeout, IsTest, CertSN, payload);
        }
        
        public OperationResultRegisterInvoice PrepareExportInvoice(int SendTimeout, bool IsTest, string CertSN, Albeno.Fiscal.Common.FiscalServiceCG.RegisterInvoiceRequest req) {
            return base.Channel.PrepareExportInvoice(SendTimeout, IsTest, CertSN, req);
        }
    }
}
