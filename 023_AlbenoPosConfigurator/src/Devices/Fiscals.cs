namespace Albeno.Pos.Configurator.Devices {
    using System;
    using System.Globalization;
    using Albeno.Pos.Configurator.Formats;

    /// <summary>
    /// The fiscal drivers by model name, the firmware version check, and the values the drivers fill.
    /// </summary>
    internal class Fiscals {

        /// <summary>
        /// The driver for a model name of the printer list, ignoring case; any other name gives null.
        /// </summary>
        public static IFiscal Get(String id) {
            switch (id == null ? null : id.ToLower()) {
                case "fp150": case "gp550": return new Fp150();
                case "fp600": case "fp550+": return new Fp600();
                case "fp200": return new Fp200();
                case "fp700cg": return new Fp700cg();
                case "fp550cg": return new Fp550cg();
                case "fp160cg": return new Fp160cg();
                case "fp200cg": return new Fp200cg();
                case "fpe200": return new FpE200();
                case "fp100bhrs": return new Fp100bhrs();
                case "fp550mk": return new Fp550mk();
                case "fp700mk": return new Fp700mk();
                case "fx1300mk": return new FpFX1300mk();
                default: return null;
            }
        }

        /// <summary>
        /// True when the version the printer gave ends with the country mark and the number before
        /// it is at least the lowest firmware the driver speaks: "1.50SR" passes 1.5m and "SR".
        /// </summary>
        public static Boolean Version(String version, Decimal lowest, String country) {
            Decimal number;
            if (version == null || !version.EndsWith(country)) return false;
            return Decimal.TryParse(version.Substring(0, version.Length - country.Length).Trim(), NumberStyles.Number, Digits.Neutral, out number) && number >= lowest;
        }

        internal class Detects {
            public String Owner;
            public String Serial;
            public String Version;
        }

        internal class Tariffs {
            public Decimal[] Tariff = new Decimal[9];
            public Boolean[] Used = new Boolean[9];
        }

        internal class Opens {
            public Int32 All;
        }

        internal class Record {
            public Int32 Ptr;
            public String Name;
            public Decimal Price;
            public Byte Tariff;

            public Record() {
            }

            public Record(Int32 ptr, String name, Decimal price, Byte tariff) {
                Ptr = ptr;
                Name = name;
                Price = price;
                Tariff = tariff;
            }
        }

        internal class Records {
            public Int32 Name;
            public Int32 Capacity;
            public Int32 Count;
        }
    }
}
