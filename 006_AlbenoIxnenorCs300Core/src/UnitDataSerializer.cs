/*
 * Builds the byte frame that carries a Unit's price and its optional tare and text. Serialize
 * sizes the array, fills every byte with ASCII '0', then writes the control bytes, a two-digit
 * record number and ESC separators. After that it copies the tare, text and price digits into
 * fixed offsets. The zero fill must come first because it overwrites the whole array. The price
 * field spans bytes 5 to 10, and any part of it the price does not use stays as leading '0'
 * characters.
 */
using System;
using System.Globalization;
using System.Text;

namespace Albeno.Ixnenor.Cs300.Core
{
    internal class UnitDataSerializer : IUnitDataSerializer
    {
        public byte[] Serialize(Unit unit)
        {
            byte[] bytes = this.CreateArray(unit);
            this.SetStructure(unit, bytes);

            // Tare occupies bytes 12 to 15 as four digits of thousandths, e.g. 0.5 becomes "0500".
            // Text starts at byte 17, after the ESC at 16, when tare is present, and otherwise
            // starts at byte 12.
            if (unit.TareValue != 0 && !string.IsNullOrEmpty(unit.Text))
            {
                Encoding.ASCII.GetBytes((unit.TareValue * 1000).ToString("0000")).CopyTo(bytes, 12);
                Encoding.ASCII.GetBytes(unit.Text).CopyTo(bytes, 17);
            }
            else if (unit.TareValue != 0)
            {
                Encoding.ASCII.GetBytes((unit.TareValue * 1000).ToString("0000")).CopyTo(bytes, 12);
            }
            else if (!string.IsNullOrEmpty(unit.Text))
            {
                Encoding.ASCII.GetBytes(unit.Text).CopyTo(bytes, 12);
            }

            this.SetPriceBytes(unit, bytes);

            return bytes;
        }

        private byte[] CreateArray(Unit unit)
        {
            // Twelve bytes hold EOT, STX, the record number, ESC, six price digits and ETX. Tare
            // adds four digits plus a separator, and text adds its length plus a separator. Text
            // is read through the padded Unit getter, so any non-null text adds 14.
            int length = 12;

            if (unit.TareValue != 0)
            {
                length += 5;
            }

            if (!string.IsNullOrEmpty(unit.Text))
            {
                length += 1 + unit.Text.Length;
            }

            return new byte[length];
        }

        private void SetStructure(Unit unit, byte[] bytes)
        {
            this.FillZero(bytes);
            this.SetBasicStructure(bytes);
            
            this.SetRecordNumber(unit, bytes);
            this.SetEscape(unit, bytes);
        }

        private void FillZero(byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)'0';
            }
        }

        private void SetRecordNumber(Unit unit, byte[] bytes)
        {
            // The record number tells which optional fields follow: 01 is price only, 03 adds
            // tare, 04 adds text and 05 adds both.
            if (unit.TareValue != 0 && !string.IsNullOrEmpty(unit.Text))
            {
                Encoding.ASCII.GetBytes("05").CopyTo(bytes, 2);
            }
            else if (unit.TareValue != 0)
            {
                Encoding.ASCII.GetBytes("03").CopyTo(bytes, 2);
            }
            else if (!string.IsNullOrEmpty(unit.Text))
            {
                Encoding.ASCII.GetBytes("04").CopyTo(bytes, 2);
            }
            else
            {
                Encoding.ASCII.GetBytes("01").CopyTo(bytes, 2);
            }
        }

        private void SetBasicStructure(byte[] bytes)
        {
            bytes[0] = 4; // EOT
            bytes[1] = 2; // STX
            bytes[4] = 27; // ESC
            bytes[bytes.Length - 1] = 3; // ETX
        }

        private void SetEscape(Unit unit, byte[] bytes)
        {
            // Byte 11 separates the price from the first optional field, and byte 16 separates
            // tare from text. With no optional field, byte 11 is the ETX instead.
            if (unit.TareValue != 0 || !string.IsNullOrEmpty(unit.Text))
            {
                bytes[11] = 27; // ESC
                if (unit.TareValue != 0 && !string.IsNullOrEmpty(unit.Text))
                {
                    bytes[16] = 27; // ESC
                }
            }
        }

        private void SetPriceBytes(Unit unit, byte[] bytes)
        {
            // The price is written as whole cents, right-aligned to end at byte 10, e.g. 2.5
            // becomes "250", copied at index 8, which leaves "000250" in bytes 5 to 10.
            int price = Convert.ToInt32(Math.Round(unit.Price * 100));
            byte[] bytesPrice = Encoding.ASCII.GetBytes(price.ToString(CultureInfo.InvariantCulture));
            bytesPrice.CopyTo(bytes, 11 - bytesPrice.Length);
        }
    }
}
