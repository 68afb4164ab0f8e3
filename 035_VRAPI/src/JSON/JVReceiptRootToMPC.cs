namespace VR_API.JSON
{
    /// <summary>
    /// One e-receipt document as the SuperCard service takes it: the PDF as base64 in
    /// document_file and the receipt's data in metadata.
    /// </summary>
    public class JVReceiptRootToMPC
    {
        public string document_id { get; set; }
        public string document_type { get; set; }
        public string data { get; set; }
        public JVReceiptDocumentFile document_file { get; set; }
        public JVReceiptMetadata metadata { get; set; }
    }

    /// <summary>
    /// The document posted to the e-receipt service (SendFile), with its routing flags.
    /// </summary>
    public class JVReceiptRoot : JVReceiptRootToMPC
    {
        public bool is_test { get; set; }
        public bool send_to_cde { get; set; }
        public bool send_to_imis { get; set; }
    }

    public class JVReceiptDocumentFile
    {
        public string type { get; set; }
        public string encoding { get; set; }
        public string data { get; set; }
    }

    public class JVReceiptMetadata
    {
        public string pan { get; set; }
        public string receipt_id { get; set; }
        public string receipt_type { get; set; }
        public string receipt_created { get; set; }
        public string store_id { get; set; }
        public string store_name { get; set; }
        public string receipt_amount { get; set; }
        public string credit_points { get; set; }
        public string payment_type { get; set; }
        public string transaction_type { get; set; }
        public string transaction_time { get; set; }
        public string slip_id { get; set; }
    }
}
