/*
 * Adapts SeniorCardGetStatus to ISeniorCardCommand; each Execute call runs a new HTTP lookup for
 * the card number fixed at construction.
 */
namespace Albeno.SeniorCardAPI
{
    public class SeniorCardCommand : ISeniorCardCommand
    {
        private readonly SeniorCardGetStatus _client;
        
        public SeniorCardCommand(SeniorCardGetStatus client)
        {
            _client = client;
        }

        public Albeno.SeniorCardAPI.Members.SeniorCardResponseResult Execute()
        {
            return _client.HttpClientSeniorCardResponse();
        }
    }
}
