using System;
using ECR_API.Exceptions;

namespace ECR_API.Message.P2E
{
    /// <summary>
    /// Answer to an administrative request: the command type and the response code, two digits
    /// each, then up to two optional data fields, each after a separator.
    /// </summary>
    public class AdministrativeResponse : P2EMessage
    {
        public AdministrativeCommandTypeField CommandType { get; private set; }
        public CommandResponseField CommandResponse { get; private set; }
        public string OptionalAdministrativeResponseDataField1 { get; private set; }
        public string OptionalAdministrativeResponseDataField2 { get; private set; }

        public AdministrativeResponse(byte[] body) : base(body) { }

        protected override void FillBody(byte[] body)
        {
            ushort commandType;
            ushort commandResponse;
            string field1;
            string field2;
            try
            {
                int index = parseInt2(body, 0, out commandType);
                index += parseInt2(body, index, out commandResponse);
                index += parseOptionalFieldSeparator(body, index);
                index += parseVariableAlphaNumExtended(body, index, out field1, false, 120);
                index += parseOptionalFieldSeparator(body, index);
                parseVariableAlphaNumExtended(body, index, out field2, false, 120);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Administrative response.");
            }
            if (!Enum.IsDefined(typeof(AdministrativeCommandTypeField), commandType) ||
                !Enum.IsDefined(typeof(CommandResponseField), commandResponse))
            {
                throw new ECRMessageArgumentException("Wrong format of Administrative response.");
            }
            CommandType = (AdministrativeCommandTypeField)commandType;
            CommandResponse = (CommandResponseField)commandResponse;
            OptionalAdministrativeResponseDataField1 = field1;
            OptionalAdministrativeResponseDataField2 = field2;
        }
    }
}
