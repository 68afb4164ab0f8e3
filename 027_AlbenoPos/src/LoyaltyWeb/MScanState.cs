namespace Albeno.Pos.LoyaltyWeb
{
    internal enum MScanState
    {
        /// <summary>
        /// M scan
        /// </summary>
        M_SCAN_FLAG = 896, // 0x00000380

        /// <summary>
        /// Basket finished
        /// </summary>
        M_SCAN_CHECK_FINISH = 897, // 0x00000381

        /// <summary>
        /// Exit
        /// </summary>
        M_SCAN_QUIT = 898
    }
}
