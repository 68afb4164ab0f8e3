using System;

namespace Albeno.Pos
{
    /// <summary>
    /// Reads the fiscal device type from setup and narrows it to one of two accepted values.
    /// </summary>
    class SetupConfigurationParser : ISetupConfigurationParser
    {
        readonly string bufferDefault = "SYVEREL";
        
        public string ValidateBuffer(string ptr)
        {
            string sdcType = Setup.Get(ptr, bufferDefault);   
            try
            {
                // Any value other than the two accepted ones falls back to the default, so a
                // misspelled setting silently becomes SYVEREL.
                return (sdcType == "SYVEREL" || sdcType == "VSDC") ? sdcType : bufferDefault;
            }
            catch (Exception e)
            {
                Logger.Log.ErrorFormat("SdcTypeController >> ValidateBuffer [SetupConfigurationParser]: Error = {0}, buffer = {1}", e.Message, sdcType);
                return bufferDefault;
            }
        }
    }
}
