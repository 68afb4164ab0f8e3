/*
 * Builds the body of an authorisation request. It starts with a five-character header: transaction
 * type as two digits, printer flag as one digit and cashier id as two digits, with no separators
 * between them. Eleven optional fields follow in a fixed order, and each one is followed by
 * FieldSeparator whether or not it has a value. The receiver therefore finds a field by its
 * position, and an empty slot between separators carries no value. The header values are fixed at
 * construction; the other fields are settable and stay null until assigned. Validate rejects
 * values that would not fit the widths CreateBody writes: a cashier id of 100 would print as three
 * digits in a two-digit slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ECR_API.Exceptions;

namespace ECR_API.Message.E2P
{
    /// <summary>
    /// Represent a Authorisation Request message to be sent from FC,
    /// used as destination for objects received over a communication channel.
    /// </summary>
    public class AuthorisationRequest : E2PMessage
    {
        /// <summary>
        /// The three header values are readonly; CreateBody writes them on every message.
        /// </summary>
        private readonly TransactionTypeField transactionType;
        private readonly PrinterFlagField printerFlag;
        private readonly uint cashierId;
        /// <summary>
        /// Optional fields: null on any of these leaves its slot empty between separators in
        /// CreateBody.
        /// </summary>
        private uint? transactionNumber;
        private ulong? transactionAmount1;
        private ulong? transactionAmount2;
        private int? amountExponent;
        private uint? amountCurrency;
        private CardDataSourceField? cardDataSource;
        private string isoTrack2;
        private string isoTrack1;
        private string authorisationCode;
        private string tid;
        private string info;

        public TransactionTypeField TransactionType
        {
            get { return transactionType; }
        }

        public PrinterFlagField PrinterFlag
        {
            get { return printerFlag; }
        }

        public uint CashierId
        {
            get { return cashierId; }
        }

        public uint? TransactionNumber
        {
            get { return transactionNumber; }
            set { transactionNumber = value; }
        }

        public ulong? TransactionAmount1
        {
            get { return transactionAmount1; }
            set { transactionAmount1 = value; }
        }

        public ulong? TransactionAmount2
        {
            get { return transactionAmount2; }
            set { transactionAmount2 = value; }
        }

        public int? AmountExponent
        {
            get { return amountExponent; }
            set { amountExponent = value; }
        }

        public uint? AmountCurrency
        {
            get { return amountCurrency; }
            set { amountCurrency = value; }
        }

        public CardDataSourceField? CardDataSource
        {
            get { return cardDataSource; }
            set { cardDataSource = value; }
        }

        public string ISOTrack2
        {
            get { return isoTrack2; }
            set { isoTrack2 = value; }
        }

        public string ISOTrack1
        {
            get { return isoTrack1; }
            set { isoTrack1 = value; }
        }

        public string AuthorisationCode
        {
            get { return authorisationCode; }
            set { authorisationCode = value; }
        }

        public string TID
        {
            get { return tid; }
            set { tid = value; }
        }

        public string Info
        {
            get { return info; }
            set { info = value; }
        }

        /// <summary>
        /// Passes cashier id 0 to the full constructor, and CreateBody writes that as "00".
        /// </summary>
        public AuthorisationRequest(ushort terminalId, ushort sourceId, ushort sequenceNumber,
                                    TransactionTypeField transactionType, PrinterFlagField printerFlag)
            : this(terminalId, sourceId, sequenceNumber, transactionType, printerFlag, 0)
        { }

        public AuthorisationRequest(ushort terminalId, ushort sourceId, ushort sequenceNumber,
                                    TransactionTypeField transactionType, PrinterFlagField printerFlag, uint cashierId)
            : base(terminalId, sourceId, sequenceNumber)
        {
            this.transactionType = transactionType;
            this.printerFlag = printerFlag;
            this.cashierId = cashierId;
        }

        /// <exception cref="ECRArgumentException">Thrown when one of fields doesn't conform the specification</exception>
        protected override void Validate()
        {
            base.Validate();

            // The header formats the cashier id with "00", so 0–99 keeps it at exactly two
            // characters; 7 is written "07".
            if (CashierId > 99)
            {
                throw new ECRMessageArgumentException("Cashier Id should be a positive number smaller than 100.");
            }
            // The cap matches the "000000" padding in CreateBody: 42 is written "000042", and
            // anything above 999999 would widen the field past six digits.
            if (TransactionNumber.HasValue && (TransactionNumber < 0 || TransactionNumber > 999999))
            {
                throw new ECRMessageArgumentException("Transaction Number should be a positive number with 6 digits.");
            }
            // Amounts are written without padding, so this check only keeps them to at most 12
            // digits; 1500 is written "1500".
            if (TransactionAmount1.HasValue && TransactionAmount1 > 999999999999ul)
            {
                throw new ECRMessageArgumentException("Transaction Amount 1 should be a positive number with maximum of 12 digits.");
            }
            if (TransactionAmount2.HasValue && TransactionAmount2 > 999999999999ul)
            {
                throw new ECRMessageArgumentException("Transaction Amount 2 should be a positive number with maximum of 12 digits.");
            }
            // A null exponent makes both lifted comparisons false, so it passes here. It is only
            // required by the check further down, when Transaction Amount 1 is set.
            if (AmountExponent < -99 || AmountExponent > 99)
            {
                throw new ECRMessageArgumentException("Amount Exponent should be a number between -99 and 99.");
            }
            // The currency is written with "000" padding, so 1–999 always gives three digits; 36
            // becomes "036".
            if (AmountCurrency.HasValue && (AmountCurrency < 1 || AmountCurrency > 999))
            {
                throw new ECRMessageArgumentException("Amount Currency should be a three digit positive number.");
            }
            // These limits count the characters in each string. The bytes written come from
            // MessageEncoding.
            if (ISOTrack2 != null && ISOTrack2.Length > 37)
            {
                throw new ECRMessageArgumentException("ISO Track 2 should be less or equal than 37 characters in length.");
            }
            if (ISOTrack1 != null && ISOTrack1.Length > 80)
            {
                throw new ECRMessageArgumentException("ISO Track 1 should be less or equal than 80 characters in length.");
            }
            if (AuthorisationCode != null && AuthorisationCode.Length > 6)
            {
                throw new ECRMessageArgumentException("Authorisation Code should be less or equal than 6 characters in length.");
            }
            if (TID != null && TID.Length > 8)
            {
                throw new ECRMessageArgumentException("TID should be less or equal than 8 characters in length.");
            }
            if (Info != null && Info.Length > 512)
            {
                throw new ECRMessageArgumentException("Info should be less or equal than 512 characters in length.");
            }
            // C# lets any number be cast to an enum, so IsDefined is what rejects a value outside
            // the declared members.
            if (!Enum.IsDefined(typeof(TransactionTypeField), TransactionType))
            {
                throw new ECRMessageArgumentException("Transaction Type value is invalid.");
            }
            if (CardDataSource.HasValue && !Enum.IsDefined(typeof(CardDataSourceField), CardDataSource))
            {
                throw new ECRMessageArgumentException("Card Data Source value is invalid.");
            }
            if (!Enum.IsDefined(typeof(PrinterFlagField), PrinterFlag))
            {
                throw new ECRMessageArgumentException("Printer Flag value is invalid.");
            }
            // Exponent and currency are both required once Transaction Amount 1 is set.
            // Transaction Amount 2 on its own does not trigger this rule.
            if (transactionAmount1.HasValue && amountExponent == null)
            {
                throw new ECRMessageArgumentException("Amount Exponent is mandatory when Transaction Amount 1 is set.");
            }
            if (transactionAmount1.HasValue && amountCurrency == null)
            {
                throw new ECRMessageArgumentException("Amount Currency is mandatory when Transaction Amount 1 is set.");
            }
        }

        /// <exception cref="ECRArgumentException">Thrown when one of fields doesn't conform the specification</exception>
        protected override byte[] CreateBody()
        {
            List<byte> output = new List<byte>();

            // Header example: type 1, printer flag 0 and cashier 7 produce "01", "0", "07", which
            // is "01007".
            output.AddRange(MessageEncoding.GetBytes(string.Format("{0:00}", (ushort)TransactionType)));
            output.AddRange(MessageEncoding.GetBytes(string.Format("{0:0}", (ushort)PrinterFlag)));
            output.AddRange(MessageEncoding.GetBytes(string.Format("{0:00}", CashierId)));

            if (TransactionNumber.HasValue)
            {
                output.AddRange(MessageEncoding.GetBytes(string.Format("{0:000000}", TransactionNumber)));
            }
            // The separator is written even when the number is absent, so the later fields keep
            // their positions.
            output.Add(FieldSeparator);

            if (TransactionAmount1.HasValue)
            {
                output.AddRange(MessageEncoding.GetBytes(string.Format("{0}", TransactionAmount1)));
            }
            output.Add(FieldSeparator);

            if (TransactionAmount2.HasValue)
            {
                output.AddRange(MessageEncoding.GetBytes(string.Format("{0}", TransactionAmount2)));
            }
            output.Add(FieldSeparator);

            if (AmountExponent.HasValue)
            {
                // "+#;-#;0" forces a sign on non-zero values: 2 gives "+2", -2 gives "-2", and 0
                // gives "0".
                output.AddRange(MessageEncoding.GetBytes(string.Format("{0:+#;-#;0}", AmountExponent)));
            }
            output.Add(FieldSeparator);

            if (AmountCurrency.HasValue)
            {
                output.AddRange(MessageEncoding.GetBytes(string.Format("{0:000}", AmountCurrency)));
            }
            output.Add(FieldSeparator);

            if (CardDataSource.HasValue)
            {
                // This field is written as one raw byte, not as text digits like the other fields.
                // The byte is the first one from BitConverter, which on little-endian platforms is
                // the lowest byte of the value.
                output.Add(BitConverter.GetBytes((int)CardDataSource.Value)[0]);
            }
            output.Add(FieldSeparator);

            if (ISOTrack2 != null)
            {
                output.AddRange(MessageEncoding.GetBytes(ISOTrack2));
            }
            output.Add(FieldSeparator);

            if (ISOTrack1 != null)
            {
                output.AddRange(MessageEncoding.GetBytes(ISOTrack1));
            }
            output.Add(FieldSeparator);

            if (AuthorisationCode != null)
            {
                output.AddRange(MessageEncoding.GetBytes(AuthorisationCode));
            }
            output.Add(FieldSeparator);

            if (TID != null)
            {
                output.AddRange(MessageEncoding.GetBytes(TID));
            }
            output.Add(FieldSeparator);

            if (Info != null)
            {
                output.AddRange(MessageEncoding.GetBytes(Info));
            }
            // Info also gets a trailing separator, so a non-empty optional section always ends
            // with FieldSeparator.
            output.Add(FieldSeparator);

            return output.ToArray();
        }
    }
}
