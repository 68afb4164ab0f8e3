/*
 * Turns dates, decimals and booleans into strings, leaving the exact format to each
 * implementation.
 */
using System;


namespace Albeno.StartLife.Formats
{
     public interface ILifeStartDataFormatter
    {
        string DateFormat(DateTime buffer);

        string DecimalFormat(decimal buffer);

        string BooleanFormat(Boolean buffer);
    }
}
