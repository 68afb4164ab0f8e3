/*
 * Holds an item's price, tare value and text, exposing the text at a fixed width of 13 characters,
 * and gives a readable ToString for the set values.
 */
using System.Text;
using System.Globalization;

namespace Albeno.Ixnenor.Cs300.Core
{
    public class Unit
    {
        private const int textWidth = 13;

        private float price;
        private float tareValue;
        private string text;

        public float Price
        {
            get { return this.price; }
            set { this.price = value; }
        }

        public float TareValue
        {
            get { return this.tareValue; }
            set { this.tareValue = value; }
        }

        public string Text
        {
            get
            {
                // Null stays null; any other value, even an empty string, comes back exactly 13
                // characters long, e.g. "Apples" gains seven trailing spaces and a longer text
                // keeps only its first 13.
                if (this.text == null)
                {
                    return this.text;
                }

                if (this.text.Length <= textWidth)
                {
                    return this.text.PadRight(textWidth);
                }

                return this.text.Substring(0, textWidth);
            }

            set
            {
                this.text = value;
            }
        }

        /// <summary>
        /// Lists only a non-zero price, a non-zero tare and non-null text, using the stored text
        /// rather than the padded one and invariant culture formatting, e.g. price 2.5 alone gives
        /// "Unit: [Price = 2.5]".
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Unit: [");
            if (this.price != 0)
            {
                builder.AppendFormat(CultureInfo.InvariantCulture, "Price = {0}", this.price);
            }

            if (this.tareValue != 0)
            {
                builder.AppendFormat(CultureInfo.InvariantCulture, ", TareValue = {0}", this.tareValue);
            }

            if (this.text != null)
            {
                builder.AppendFormat(CultureInfo.InvariantCulture, ", Text = {0}", this.text);
            }

            builder.Append("]");

            return builder.ToString();
        }
    }
}
