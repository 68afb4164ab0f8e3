namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Possible server logon types.
    /// </summary>
    public enum LogonType
    {
        /// <summary>
        /// Workplace specific server.
        /// </summary>
        Local,

        /// <summary>
        /// Company wide server which excludes concurrent access.
        /// </summary>
        ServerExclusive,


        /// <summary>
        /// Company wide server which permits concurrent access.
        /// </summary>
        /// <remarks>Reserved for future use.</remarks>
        Server
    }
}
