/*
 * Base for scale drivers. It holds the configuration and the started flag that subclasses set. Get
 * returns the driver for the configured model, or null for any model that has no driver.
 */
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Devices.Scales
{
    internal abstract class Scale
    {
        protected IScaleConfiguration configuration;
        /// <summary>
        /// Subclasses set this flag, and Started only reads it.
        /// </summary>
        protected bool started = false;

        public bool Started
        {
            get
            {
                return started;
            }
        }

        public abstract string Model
        {
            get;
        }

        public abstract void Start();

        public abstract void Stop();

        public abstract decimal Weight();

        protected Scale(IScaleConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public static Scale Get(IScaleConfiguration configuration)
        {
            if (configuration.Model == ScaleModelType.DigiDs980)
            {
                return new Digi980(configuration);
            }

            return null;
        }
    }
}
