using Albeno.StartLife.Manage;
using Albeno.Pos;

namespace Albeno.Pos.StartLife
{
    public class ApiKeyDataProvider : IApiKeyDataProvider
    {
        /// <summary>
        /// Setting key under which the API key string is kept.
        /// </summary>
        private const string flag = "StartLife.ApiKey";
        public string Read()
        {
            return Setup.Get(flag, string.Empty);
        }

        public void Write(string buffer)
        {
            // Written through SetValueCustom with type 1, while Read uses the string getter.
            Setup.SetValueCustom(flag, buffer, 1);
        }
    }
}
