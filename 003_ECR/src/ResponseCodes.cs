/*
 * Integer result codes 0 to 9, from success through transaction canceled, held as static readonly
 * fields. Unlike const values, they are read at run time rather than copied into calling code.
 */
namespace ECR
{
	internal class ResponseCodes
	{
		// Methods
		public ResponseCodes()
		{
		}

		// Fields
		public static readonly int SUCCESS = 0;

		public static readonly int COM_UNAVAILABLE = 1;

		public static readonly int NO_ACK_OR_NACK = 2;

		public static readonly int FUNCTION_TIMEOUT = 3;

		public static readonly int INVALID_INPUT = 4;

		public static readonly int CFG_FILE_MISSING = 5;

		public static readonly int INVALID_PRODUCT_KEY = 6;

        public static readonly int POS_ERROR = 7;
        
        public static readonly int POS_SOCKET_UNREACHABLE = 8;

        public static readonly int TRANSACTION_CANCELED = 9;
	} // class
} // rn
