namespace ESIR_API
{
	public class AssemblyInfoAttributes
	{
		#region Private Vars

		private string _assemblyTitle;

		private string _assemblyDescription;

		private string _assemblyCompany;

		private string _assemblyProduct;

		private string _assemblyCopyright;

		private string _assemblyVersion;

		private string _fileVersion;



		/// <summary>
		/// The fields from here down carry device data rather than assembly metadata, and the class
		/// itself never fills them.
		/// </summary>
		private string _serialNumber;

		private string _uid;

		private string _model;

		private string _secureElementVersion;

		private string _softWareVersion;

		private string _deviceSerialNumber;

		private string _lastInvoiceNumber;

		#endregion

		#region Properties


		/// <summary>
		/// Every property passes values straight through with no checks, so null or empty strings
		/// are kept exactly as given.
		/// </summary>
		public string AssemblyTitle
		{
			get { return _assemblyTitle; }
			set { _assemblyTitle = value; }
		}


		public string AssemblyDescription
		{
			get { return _assemblyDescription; }
			set { _assemblyDescription = value; }
		}

		public string AssemblyCompany
		{
			get { return _assemblyCompany; }
			set { _assemblyCompany = value; }
		}



		public string AssemblyProduct
		{
			get { return _assemblyProduct; }
			set { _assemblyProduct = value; }
		}



		public string AssemblyCopyright
		{
			get { return _assemblyCopyright; }
			set { _assemblyCopyright = value; }
		}


		public string AssemblyVersion
		{
			get { return _assemblyVersion; }
			set { _assemblyVersion = value; }
		}



		public string FileVersion
		{
			get { return _fileVersion; }
			set { _fileVersion = value; }
		}
		public string SerialNumber
		{
			get { return _serialNumber; }
			set { _serialNumber = value; }
		}

		public string Uid
		{
			get { return _uid; }
			set { _uid = value; }
		}

		public string Model
		{
			get { return _model; }
			set { _model = value; }
		}

		public string SecureElementVersion
		{
			get { return _secureElementVersion; }
			set { _secureElementVersion = value; }
		}

		public string SoftWareVersion
		{
			get { return _softWareVersion; }
			set { _softWareVersion = value; }
		}

		public string DeviceSerialNumber
		{
			get { return _deviceSerialNumber; }
			set { _deviceSerialNumber = value; }
		}

		/// <summary>
		/// Kept as text, so no numeric ordering or increment is applied here.
		/// </summary>
		public string LastInvoiceNumber
		{
			get { return _lastInvoiceNumber; }
			set { _lastInvoiceNumber = value; }
		}


		#endregion
	}
}
