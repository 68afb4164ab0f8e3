/*
 * Caches the card looked up for the current sale and shows it on the loyalty display. CardInfo
 * queries the service only while nothing is cached, and shows a wait form during the call. Reset
 * clears both the cache and the display tag; the constructor calls it, so a new instance starts
 * empty. Buffer exposes the cached response, which is null until a card has been read.
 */
using System;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.StartLife
{
    class StartLifeManage : IStartLifeManage
    {
        private LifeStartResponse lifeStartResulter;
        private readonly LifeStartGetPointsRequest lifeStartGetPointsRequest;
        private IMasterShortCutsDisplayLoyalty shorts;
        private readonly LifeStartConfigurator config;

        internal StartLifeManage(Host host, IMasterShortCutsDisplayLoyalty shorts, LifeStartConfigurator config)
        {
            this.config = config;
            lifeStartGetPointsRequest = new LifeStartGetPointsRequest(host, this.config);
            this.shorts = shorts;
            Reset();
        }

        public void CardInfo(string input)
        {
            // A second card entered before Reset is ignored, and the first result stays in use.
            if (lifeStartResulter == null)
            {
                lifeStartResulter = Result(input);
                shorts.DisplayTag(DisplayTagType.Cards, string.Format("START LIFE KARTICA: {0}", input));
            }
        }

        private LifeStartResponse Result(string input)
        {
            var waitForm = Wait.Show("Učitavanje podataka u toku, molim sačekajte...");
            var lifeStartResultFetcher = lifeStartGetPointsRequest.LifeStartResult(input);
            waitForm.Close();
            return lifeStartResultFetcher;
        }

        public void Reset()
        {
            lifeStartResulter = null;
            shorts.DisplayTag(DisplayTagType.Cards, string.Empty);
        }

        public LifeStartResponse Buffer
        {
            get { return lifeStartResulter; }
        }
    }
}
