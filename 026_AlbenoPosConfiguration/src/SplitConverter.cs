/*
 * Stores SplitType as a flag. Only the exact text "1" reads as Split, and To writes "1" for Split
 * and "0" otherwise, so "0" reads back as None.
 */
using System;

namespace Albeno.Pos.Configuration
{
    class SplitConverter : IPosConfigurationValueConverter<SplitType>
    {
        public SplitType From(string value)
        {
            if (value == "1")
            {
                return SplitType.Split;
            }
            else
            {
                return SplitType.None;
            }
        }

        public string To(SplitType value)
        {
            if (value == SplitType.Split)
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }
    }
}
