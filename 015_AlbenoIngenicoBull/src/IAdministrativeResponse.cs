namespace Albeno.IngenicoBull
{
    /// <summary>
    /// IAdministrativeResponse interface represents response for a 
    /// CloseDay request.
    /// </summary>
    public interface IAdministrativeResponse
    {
        /// <summary>
        /// Response command or error code.
        /// </summary>
        /// <remarks>
        /// Values are command and error codes. Command codes are given in 
        /// the authorization application specification.
        /// </remarks>
        int CommandResponse { get; set; }

        /// <summary>
        /// Type of a response, i.e. its corresponding command code.
        /// </summary>
        int CommandType { get; set; }

        /// <summary>
        /// First field out of three containing administrative response data.
        /// </summary>
        string OptionalAdministrativeResponseDataField1 { get; set; }

        /// <summary>
        /// Second field out of three containing administrative response data.
        /// </summary>
        string OptionalAdministrativeResponseDataField2 { get; set; }

        /// <summary>
        /// Card transaction totals.
        /// </summary>
        CardTotals CardTotal { get; set; }
    }
}
