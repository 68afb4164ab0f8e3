/*
 * Computes a local password from today's date using one of four schemes, which the factory picks
 * from a numeric setting. Calculate reads the local date on every call, so the value changes at
 * midnight. UseDialog is true for every scheme except LocalPasswordCalculatorNone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Albeno.Pos
{
    class LocalPasswordCalculator : ILocalPasswordCalculator
    {
        /// <summary>
        /// All seven days are mapped, so the lookup never fails. Monday and Friday share "P", and
        /// Wednesday and Saturday share "S".
        /// </summary>
        private readonly IDictionary<DayOfWeek, string> dayShortNames;
        public LocalPasswordCalculator()
        {
            dayShortNames = new Dictionary<DayOfWeek, string>();
            dayShortNames.Add(DayOfWeek.Monday, "P");
            dayShortNames.Add(DayOfWeek.Tuesday, "U");
            dayShortNames.Add(DayOfWeek.Wednesday, "S");
            dayShortNames.Add(DayOfWeek.Thursday, "C");
            dayShortNames.Add(DayOfWeek.Friday, "P");
            dayShortNames.Add(DayOfWeek.Saturday, "S");
            dayShortNames.Add(DayOfWeek.Sunday, "N");
        }

        /// <summary>
        /// Joins the day letter with the digit sums of day, month and year, with no separators. For
        /// example, day 28 gives 10, month 7 gives 7 and year 1999 gives 28, so the result is the
        /// letter followed by "10728".
        /// </summary>
        public string Calculate()
        {
            DateTime dateTime = DateTime.Now.Date;
            return string.Format("{0}{1}{2}{3}", CalculateDayOfWeek(dateTime.DayOfWeek),
                CalculatePart(dateTime.Day), CalculatePart(dateTime.Month), CalculatePart(dateTime.Year));
        }

        private string CalculateDayOfWeek(DayOfWeek day)
        {
            return dayShortNames[day];
        }

        /// <summary>
        /// Subtracting '0' turns each digit character into its value; for example, 1999 becomes
        /// 1+9+9+9 = 28. Invariant formatting keeps the text to plain digits.
        /// </summary>
        private int CalculatePart(int part)
        {
            int result = 0;
            string dayPart = part.ToString(CultureInfo.InvariantCulture);
            for (int i = 0; i < dayPart.Length; i++)
            {
                var digit = dayPart[i];
                result += (digit - '0');
            }
            return result;
        }

        public bool UseDialog
        {
            get { return true; }
        }
    }

    class LocalPasswordCalculatorUniversal : ILocalPasswordCalculator
    {
        private readonly IDictionary<DayOfWeek, string> dayShortNames;
        public LocalPasswordCalculatorUniversal()
        {
            // Numbers the days 1 to 7 starting with Monday, unlike DayOfWeek, where Sunday is 0.
            dayShortNames = new Dictionary<DayOfWeek, string>();
            dayShortNames.Add(DayOfWeek.Monday, "1");
            dayShortNames.Add(DayOfWeek.Tuesday, "2");
            dayShortNames.Add(DayOfWeek.Wednesday, "3");
            dayShortNames.Add(DayOfWeek.Thursday, "4");
            dayShortNames.Add(DayOfWeek.Friday, "5");
            dayShortNames.Add(DayOfWeek.Saturday, "6");
            dayShortNames.Add(DayOfWeek.Sunday, "7");
        }

        /// <summary>
        /// Uses the same layout with a day number: a Sunday with day 28, month 7 and year 1999
        /// gives "7"+"10"+"7"+"28" = "710728".
        /// </summary>
        public string Calculate()
        {
            DateTime dateTime = DateTime.Now.Date;
            return string.Format("{0}{1}{2}{3}", CalculateDayOfWeek(dateTime.DayOfWeek),
                CalculatePart(dateTime.Day), CalculatePart(dateTime.Month), CalculatePart(dateTime.Year));
        }

        private string CalculateDayOfWeek(DayOfWeek day)
        {
            return dayShortNames[day];
        }

        private int CalculatePart(int part)
        {
            int result = 0;
            string dayPart = part.ToString(CultureInfo.InvariantCulture);
            for (int i = 0; i < dayPart.Length; i++)
            {
                var digit = dayPart[i];
                result += (digit - '0');
            }
            return result;
        }

        public bool UseDialog
        {
            get { return true; }
        }
    }

    class LocalPasswordCalculatorSimple : ILocalPasswordCalculator
    {
        public string Calculate()
        {
            var dateTime = DateTime.Now.Date;
            var year = dateTime.ToString("yy");
            // Day and month are padded to two digits and the year is cut to two, so day 5, month 3
            // and a year ending in 99 give "050399".
            return string.Format("{0}{1}{2}", dateTime.Day.ToString("00"), dateTime.Month.ToString("00"), year);
        }

        public bool UseDialog
        {
            get { return true; }
        }
    }

    class LocalPasswordCalculatorNone : ILocalPasswordCalculator
    {
        public string Calculate()
        {
            return string.Empty;
        }

        public bool UseDialog
        {
            get { return false; }
        }
    }

    class LocalPasswordCalculatorFactory
    {

        /// <summary>
        /// Settings 1, 2 and 3 pick the other schemes; any other value, including 0, falls back to
        /// the letter scheme.
        /// </summary>
        internal static ILocalPasswordCalculator Create(int value)
        {
            if (value == 1)
            {
                return new LocalPasswordCalculatorUniversal();
            }
            else if (value == 2)
            {
                return new LocalPasswordCalculatorSimple();
            }
            else if (value == 3)
            {
                return new LocalPasswordCalculatorNone();
            }
            return new LocalPasswordCalculator();
        }
    }
}
