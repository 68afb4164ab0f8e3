using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Reader of the serial port reader subconfigurations.
    /// </summary>
    class SerialPortReaderPrimarySubconfigurationReader : ISubconfigurationReader
    {
        private readonly IPosConfigurationFactory factory;
        private readonly IPosConfigurationValueConverterFactory converterFactory;

        /// <summary>
        /// Initializes the reader with the specified configuration objects factory and the specified factory of value converters.
        /// </summary>
        /// <param name="factory">Factory that represents the factory of configuration objects.</param>
        /// <param name="converterFactory">Factory that represents the factory of value converters.</param>
        public SerialPortReaderPrimarySubconfigurationReader(IPosConfigurationFactory factory, IPosConfigurationValueConverterFactory converterFactory)
        {
            this.factory = factory;
            this.converterFactory = converterFactory;
        }

        /// <summary>
        /// Reads the configuration values to the configuration represented with instance of IPosConfiguration.
        /// </summary>
        /// <param name="values">Configuration values to be read.</param>
        /// <param name="configuration">Configuration element to be filled with the configuration values.</param>
        public void Read(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration)
        {
            // Replaced on every read, so a previous primary reader setting never survives a
            // reload.
            configuration.ReaderPrimary = this.factory.CreateReader();

            foreach (KeyValuePair<PosConfigurationEntryType, string> entry in values)
            {
                switch (entry.Key)
                {
                    // The primary, secondary and QR readers all use the same two entry types, so
                    // each reader must be given only the values of its own section or they will
                    // overwrite each other's settings.
                    case PosConfigurationEntryType.SerialPortReaderBaudRate:
                        configuration.ReaderPrimary.BaudRate = this.converterFactory.Create<int>(entry.Key).From(entry.Value);
                        break;

                    case PosConfigurationEntryType.SerialPortReaderPort:
                        configuration.ReaderPrimary.Port = this.converterFactory.Create<int>(entry.Key).From(entry.Value);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Reader of the serial port reader subconfigurations.
    /// </summary>
    class SerialPortReaderQRSubconfigurationReader : ISubconfigurationReader
    {
        private readonly IPosConfigurationFactory factory;
        private readonly IPosConfigurationValueConverterFactory converterFactory;

        /// <summary>
        /// Initializes the reader with the specified configuration objects factory and the specified factory of value converters.
        /// </summary>
        /// <param name="factory">Factory that represents the factory of configuration objects.</param>
        /// <param name="converterFactory">Factory that represents the factory of value converters.</param>
        public SerialPortReaderQRSubconfigurationReader(IPosConfigurationFactory factory, IPosConfigurationValueConverterFactory converterFactory)
        {
            this.factory = factory;
            this.converterFactory = converterFactory;
        }

        /// <summary>
        /// Reads the configuration values to the configuration represented with instance of IPosConfiguration.
        /// </summary>
        /// <param name="values">Configuration values to be read.</param>
        /// <param name="configuration">Configuration element to be filled with the configuration values.</param>
        public void Read(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration)
        {
            // Uses the same CreateReader factory method as the primary and secondary readers,
            // giving each one its own separate instance.
            configuration.ReaderQR = this.factory.CreateReader();

            foreach (KeyValuePair<PosConfigurationEntryType, string> entry in values)
            {
                switch (entry.Key)
                {
                    case PosConfigurationEntryType.SerialPortReaderBaudRate:
                        configuration.ReaderQR.BaudRate = this.converterFactory.Create<int>(entry.Key).From(entry.Value);
                        break;

                    case PosConfigurationEntryType.SerialPortReaderPort:
                        configuration.ReaderQR.Port = this.converterFactory.Create<int>(entry.Key).From(entry.Value);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Writes the QR reader under the shared serial port keys, so its output dictionary must be
    /// kept apart from those of the primary and secondary writers.
    /// </summary>
    class SerialPortReaderQRSubconfigurationWriter : ISubconfigurationWriter
    {
        private readonly IPosConfigurationValueConverterFactory factory;

        /// <param name="factory">Factory that represents the factory of value converters.</param>
        public SerialPortReaderQRSubconfigurationWriter(IPosConfigurationValueConverterFactory factory)
        {
            this.factory = factory;
        }

        /// <param name="configuration">Configuration to be written.</param>
        /// <param name="values">Dictionary containing the collection of entries to be written.</param>
        public void Write(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values)
        {
            // A null QR reader writes no entries, so any stored values for it are left untouched.
            if (configuration.ReaderQR != null)
            {
                // Add throws on a duplicate key, and the primary and secondary writers use these
                // same two keys, so sharing one dictionary with them would fail.
                values.Add(PosConfigurationEntryType.SerialPortReaderBaudRate, this.factory.Create<int>(PosConfigurationEntryType.SerialPortReaderBaudRate).To(configuration.ReaderQR.BaudRate));
                values.Add(PosConfigurationEntryType.SerialPortReaderPort, this.factory.Create<int>(PosConfigurationEntryType.SerialPortReaderPort).To(configuration.ReaderQR.Port));
            }
        }
    }


    /// <summary>
    /// Reader of the secondary serial port reader subconfigurations.
    /// </summary>
    class SerialPortReaderSecondarySubconfigurationReader : ISubconfigurationReader
    {
        private readonly IPosConfigurationFactory factory;
        private readonly IPosConfigurationValueConverterFactory converterFactory;

        /// <summary>
        /// Initializes the reader with the specified configuration objects factory and the specified factory of value converters.
        /// </summary>
        /// <param name="factory">Factory that represents the factory of configuration objects.</param>
        /// <param name="converterFactory">Factory that represents the factory of value converters.</param>
        public SerialPortReaderSecondarySubconfigurationReader(IPosConfigurationFactory factory, IPosConfigurationValueConverterFactory converterFactory)
        {
            this.factory = factory;
            this.converterFactory = converterFactory;
        }

        /// <summary>
        /// Reads the configuration values to the configuration represented with instance of IPosConfiguration.
        /// </summary>
        /// <param name="values">Configuration values to be read.</param>
        /// <param name="configuration">Configuration element to be filled with the configuration values.</param>
        public void Read(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration)
        {
            // A new instance is created on every read; settings that are absent keep their
            // defaults, with a port and baud rate of zero.
            configuration.ReaderSecondary = this.factory.CreateReader();

            foreach (KeyValuePair<PosConfigurationEntryType, string> entry in values)
            {
                switch (entry.Key)
                {
                    case PosConfigurationEntryType.SerialPortReaderBaudRate:
                        configuration.ReaderSecondary.BaudRate = this.converterFactory.Create<int>(entry.Key).From(entry.Value);
                        break;

                    case PosConfigurationEntryType.SerialPortReaderPort:
                        configuration.ReaderSecondary.Port = this.converterFactory.Create<int>(entry.Key).From(entry.Value);
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Each serial port writer needs its own values dictionary, because all of them add the same
    /// two keys.
    /// </summary>
    class SerialPortReaderPrimarySubconfigurationWriter : ISubconfigurationWriter
    {
        private readonly IPosConfigurationValueConverterFactory factory;

        /// <param name="factory">Factory that represents the factory of value converters.</param>
        public SerialPortReaderPrimarySubconfigurationWriter(IPosConfigurationValueConverterFactory factory)
        {
            this.factory = factory;
        }

        /// <param name="configuration">Configuration to be written.</param>
        /// <param name="values">Dictionary containing the collection of entries to be written.</param>
        public void Write(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values)
        {
            if (configuration.ReaderPrimary != null)
            {
                values.Add(PosConfigurationEntryType.SerialPortReaderBaudRate, this.factory.Create<int>(PosConfigurationEntryType.SerialPortReaderBaudRate).To(configuration.ReaderPrimary.BaudRate));
                values.Add(PosConfigurationEntryType.SerialPortReaderPort, this.factory.Create<int>(PosConfigurationEntryType.SerialPortReaderPort).To(configuration.ReaderPrimary.Port));
            }
        }
    }

    /// <summary>
    /// Writes the secondary reader using the same keys as the primary and QR writers, so it must
    /// write into a separate dictionary.
    /// </summary>
    class SerialPortReaderSecondarySubconfigurationWriter : ISubconfigurationWriter
    {
        private readonly IPosConfigurationValueConverterFactory factory;

        /// <param name="factory">Factory that represents the factory of value converters.</param>
        public SerialPortReaderSecondarySubconfigurationWriter(IPosConfigurationValueConverterFactory factory)
        {
            this.factory = factory;
        }

        /// <param name="configuration">Configuration to be written.</param>
        /// <param name="values">Dictionary containing the collection of entries to be written.</param>
        public void Write(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values)
        {
            if (configuration.ReaderSecondary != null)
            {
                values.Add(PosConfigurationEntryType.SerialPortReaderBaudRate, this.factory.Create<int>(PosConfigurationEntryType.SerialPortReaderBaudRate).To(configuration.ReaderSecondary.BaudRate));
                values.Add(PosConfigurationEntryType.SerialPortReaderPort, this.factory.Create<int>(PosConfigurationEntryType.SerialPortReaderPort).To(configuration.ReaderSecondary.Port));
            }
        }
    }
}
