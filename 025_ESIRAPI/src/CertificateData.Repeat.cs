/*
 * Carries the settings a caller needs for certificate-based fiscal calls: the PAK, a serial, the
 * address, user name, password and timeout for a VSDC proxy, and a default SDC type from the
 * fiscal helper library. Each property simply stores and returns its field, with no validation.
 */
namespace ESIR_API
{
	public class CertificateData
	{
		private string _pak;
		private string _serial;
		private string _proxyAddress;
		private string _proxyUserName;
		private string _proxyPassword;
		/// <summary>
		/// Starts at 0 until set; no unit or range is enforced here.
		/// </summary>
		private int _proxyTimeout;
		private Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.SDCType _sdcType;

		public string Pak
		{
			get
			{
				return _pak;
			}

			set
			{
				_pak = value;
			}
		}

		public string Serial
		{
			get
			{
				return _serial;
			}

			set
			{
				_serial = value;
			}
		}

		public string VsdcProxyAddress
		{
			get
			{
				return _proxyAddress;
			}

			set
			{
				_proxyAddress = value;
			}
		}

		public string VsdcProxyUserName
		{
			get
			{
				return _proxyUserName;
			}

			set
			{
				_proxyUserName = value;
			}
		}

		public string VsdcProxyPassword
		{
			get
			{
				return _proxyPassword;
			}

			set
			{
				_proxyPassword = value;
			}
		}

		public int VsdcProxyTimeOut
		{
			get
			{
				return _proxyTimeout;
			}

			set
			{
				_proxyTimeout = value;
			}
		}

		/// <summary>
		/// Holds the enum's zero value until a caller assigns one.
		/// </summary>
		public Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.SDCType SDCTypeDefault
		{
			get
			{
				return _sdcType;
			}

			set
			{
				_sdcType = value;
			}
		}
	}
}
