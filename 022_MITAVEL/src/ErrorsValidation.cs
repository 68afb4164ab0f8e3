/*
 * Pairs an error, built from either a message or an integer, with a validity flag that callers can
 * read and change afterwards.
 */
namespace MITAVEL
{
	/// <summary>
	/// Summary description for ErrorsValidation.
	/// </summary>
	public class ErrorsValidation : Errors
	{

		private bool isValid;

		public ErrorsValidation(string message, bool valid) : base(message)
		{
			isValid = valid;
		}
        public ErrorsValidation(int ptr, bool valid)
            : base(ptr)
        {
            isValid = valid;
        }
	
		public bool IsValid
		{
			get { return isValid; }
			set { isValid = value; }
		}

	}
}
