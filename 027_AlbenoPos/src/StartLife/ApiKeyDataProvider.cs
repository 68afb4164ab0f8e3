/*
 * Stores the StartLife API key in the "StartLife.ApiKey" setting through Setup; Read returns an
 * empty string when the key is unset.
 */
using Albeno.StartLife.Manage;
using Albeno.Pos;

namespace Albeno.Pos.StartLife
{
    public class ApiKeyDataProvider : IApiKeyDataProvider
    {
        private const string settingKey = "StartLife.ApiKey";
        public string Read()
        {
            return Setup.Get(settingKey, string.Empty);
        }

        public void Write(string buffer)
        {
            Setup.SetValueCustom(settingKey, buffer, 1);
        }
    }
}
