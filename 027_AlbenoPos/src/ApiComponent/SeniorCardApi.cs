/*
 * Checks a card's status: the constructor builds one SeniorConfiguration from address, method,
 * timeout and token, and GetStatus runs a fresh status command with it for each card. GetStatus
 * returns null when the response status is Ok and otherwise wraps the response's error in Errors.
 */
using Albeno.SeniorCardAPI;

namespace Albeno.Pos.ApiComponent
{
    internal class SeniorCardApi : ISeniorCard
    {
        private readonly string address;
        private readonly string get;
        private readonly int timeoutss;
        private readonly string token;
        private readonly Albeno.SeniorCardAPI.Configurations.ISeniorConfiguration configuration;
        private ISeniorCardCommand cardCommand;
        private readonly SeniorCardModel model;

        internal SeniorCardApi(string address, string everyDayGET, int timeoutss, string token, SeniorCardModel model)
        {
            this.address = address;
            this.get = everyDayGET;
            this.token = token;
            this.timeoutss = timeoutss;

            // A timeout of 0 is replaced by 15000 before the configuration is built, so a factory
            // value of 0 becomes 15000. Any other value, including a negative one, passes through
            // unchanged.
            if (this.timeoutss == 0)
            {
                this.timeoutss = 15000;
            }

            this.configuration = new SeniorCardAPI.Configurations.SeniorConfiguration(this.address, this.timeoutss, this.get, this.token);
            this.model = model;
        }

        public Errors GetStatus(string card)
        {
            // cardCommand is overwritten on each call, so the field holds only the latest command.
            this.cardCommand = new Albeno.SeniorCardAPI.SeniorCardCommand(new SeniorCardGetStatus(configuration, card));
            Albeno.SeniorCardAPI.Members.SeniorCardResponseResult result = cardCommand.Execute();

            if (result.Status == Albeno.SeniorCardAPI.Members.SeniorCardResponseStatus.Ok)
            {
                return null;
            }

            return new Errors(result.Error);
        }

        public SeniorCardModel Model
        {
            get
            {
                return this.model;
            }
        }
    }
}
