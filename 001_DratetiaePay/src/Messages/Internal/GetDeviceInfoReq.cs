/*
 * Encodes the device info request as the bare code 003, without the terminal name.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class GetDeviceInfoReq: IePayRequest
    {

        public string TerminalName { get; set; }
        public string Encode()
        {
            return string.Format("003");
        }        

    }
}
