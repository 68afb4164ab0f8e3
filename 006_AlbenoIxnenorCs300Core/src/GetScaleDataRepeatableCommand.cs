/*
 * Retries the wrapped scale data command while it throws MeasurementNotFinished, sleeping 100 ms
 * between tries until the retry period is used up. Any other exception passes straight through.
 */
using System.Threading;

namespace Albeno.Ixnenor.Cs300.Core
{
    internal class GetScaleDataRepeatableCommand : IGetScaleDataCommand
    {
        const int wait = 100;

        private readonly IGetScaleDataCommand command;
        private readonly int retryPeriod;

        public GetScaleDataRepeatableCommand(IGetScaleDataCommand command, int retryPeriod)
        {
            this.command = command;
            this.retryPeriod = retryPeriod;
        }


        #region IGetScaleDataCommand Members

        public Response GetScaleData()
        {
            int remainingPeriod = retryPeriod;

            // With a 5000 ms period the loop tries 50 times; a period of zero or less throws
            // without trying at all.
            while (remainingPeriod > 0)
            {
                try
                {
                    return command.GetScaleData();
                }
                catch (MeasurementNotFinished)
                {
                }

                remainingPeriod -= wait;
                Thread.Sleep(wait);
            }

            throw new MeasurementNotFinished(string.Format("Measurement is still not finished after retry period of {0} ms.", retryPeriod));
        }

        #endregion
    }
}
