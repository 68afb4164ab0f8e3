/*
 * Holds the startup parameter bag, the serial printer settings, and the class that runs the fiscal
 * helper's initialization. EsirInternalInitialize calls AlbenoFiscalHelperSrb.Initialize once in
 * its constructor with the validator's parameters and certificate, keeps the returned message per
 * SDCType, and then sets the device name and runs licensing through EsirDataManager. A later
 * Initialize(checkStatus) only consults that stored map and, on success, sets the helper's static
 * TipServisa.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Albeno.Fiscal.Srb;
using static Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb;

namespace ESIR_API
{
  /// <summary>
  /// Plain property bag; EsirConfigurationValidator fills it and OnInitialize reads it.
  /// </summary>
  public class EsirInitParameters : IEsirInitParameters
  {
    public string SqlConnection
    {
      get;set;
    }
    public int SifraPreduzeca
    {
      get;set;
    }
    public int JezikId
    {
      get;set;
    }
    public string PutanjaServisa
    {
      get;set;
    }
    public int FkOrgJedinica
    {
      get;set;
    }
    public short BrojKase
    {
      get;set;
    }
    public IFiscalizationOnLineConfiguration FiscalizationOnLineConfiguration
    {
      get;set;
    }
    public PaperSizeEnum PaperSize
    {
      get;set;
    }
    public IPrinterConfigurator PrinterConfigurator
    {
      get;set;
    }
    public string UserDeviceName
    {
      get;set;
    }
    public bool ActivateLicence
    { 
      get;set;
    }
  }

  /// <summary>
  /// Values are fixed at construction and exposed only through getters.
  /// </summary>
  public class PrinterConfigurator : IPrinterConfigurator
  {
    private int portNo;
    private int baudRate;
    private PrinterProtocolType printerProtocolType;
    private QrCodeGenerateType qrCodeType;

    public PrinterConfigurator(int portNo,int baudRate,PrinterProtocolType printerProtocolType, QrCodeGenerateType qrCodeType)
    {
      this.portNo = portNo;
      this.baudRate = baudRate;
      this.printerProtocolType = printerProtocolType;
      this.qrCodeType = qrCodeType;
      Logger.Log.Info($"PrinterConfigurator parameters: portNo={portNo}, baudRate={baudRate}, printerProtocolType={printerProtocolType}, qrCodeType={qrCodeType}");
    }

    public int PortNo
    {
      get
      {
        return portNo;
      }
    }

    public int BaudRate
    {
      get
      {
        return baudRate;
      }
    }

    public PrinterProtocolType ProtocolType
    {
      get
      {
        return printerProtocolType;
      }
    }

    public QrCodeGenerateType QrCodeType
    {
      get
      {
        return qrCodeType;
      }
    }
  }
  public class EsirInternalInitialize : IEsirInitialize
  {
    private readonly EsirConfigurationValidator validator;
    /// <summary>
    /// Message returned by the helper for each SDCType; a missing or empty entry means that type
    /// may be selected.
    /// </summary>
    private readonly IDictionary<SDCType, string> onInitialize;
    
    /// <summary>
    /// All of the heavy work happens here: helper initialization, setting the device name and
    /// licensing. Because of this, validator.CertificateVpfrInit has to be assigned before
    /// construction.
    /// </summary>
    public EsirInternalInitialize(EsirConfigurationValidator validator)
    {
      this.validator = validator;
      this.onInitialize = OnInitialize();
      LogInitializeDictionary(this.onInitialize);
      LogInitializeEsirConfigurationValidator(validator);
    }

    /// <summary>
    /// Uses no new helper call; it only looks up the map built in the constructor. For example, if
    /// the map holds a message for a type, selecting that type returns a PFRException error, while
    /// a type that is absent or has an empty message succeeds.
    /// </summary>
    public Errors Initialize(SDCType checkStatus)
    {
      try
      {
        string initMessage = string.Empty;
        if (this.onInitialize.ContainsKey(checkStatus))
        {
          initMessage = this.onInitialize[checkStatus];
        }
        Errors initResult = string.IsNullOrEmpty(initMessage) ? null : new Errors(initMessage, ErrorType.PFRException);
        if (initResult == null)
        {
          // TipServisa is a static on the helper, so the chosen type applies to every later helper
          // call, and on failure the earlier value is kept.
          Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.TipServisa = checkStatus;
        }
        return initResult;
      }
      catch (Exception ex)
      {
        Logger.Log.Warn("Exception has been caught on EsirInternalInitialize.", ex);
        // Any exception becomes a ServiceAuthentication error whose text carries the exception
        // message.
        return new Errors($"Greška prilikom inicijalizacije L-PFR. {ex.Message}", ErrorType.ServiceAuthentication);
      }
    }

    private void LogInitializeDictionary(IEnumerable<KeyValuePair<SDCType, string>> onInitialize)
    {
      try
      {
        foreach (KeyValuePair<SDCType, string> messsageSdcType in onInitialize)
        {
          // Only non-empty messages are logged, and they are logged at error level.
          if(!string.IsNullOrEmpty(messsageSdcType.Value))
            Logger.Log.ErrorFormat("EsirInternalInitialize Initialize >> LogInitializeDictionary: SDCType = {0}, message = {1}",messsageSdcType.Key,messsageSdcType.Value);
        }
      }
      catch(Exception ex)
      {
        Logger.Log.Warn("Exception has been caught on LogInitializeDictionary.", ex);
      }
    }

    private void LogInitializeEsirConfigurationValidator(EsirConfigurationValidator validator)
    {
      // The proxy password prints as *** when set, and a null or empty password is printed as is.
      if (validator.CertificateVpfrInit != null)
        Logger.Log.Info($"EsirInternalInitialize PFR certificate elements (CertificateVpfrInit): Pak={validator.CertificateVpfrInit.Pak}, Serial={validator.CertificateVpfrInit.Serial}, VsdcProxyTimeOut={validator.CertificateVpfrInit.VsdcProxyTimeOut}, VsdcProxyAddress={validator.CertificateVpfrInit.VsdcProxyAddress}, VsdcProxyUserName={validator.CertificateVpfrInit.VsdcProxyUserName},VsdcProxyPassword={(string.IsNullOrEmpty(validator.CertificateVpfrInit.VsdcProxyPassword) ? validator.CertificateVpfrInit.VsdcProxyPassword : "***")}");
      Logger.Log.Info($"EsirInternalInitialize Initialize: SqlConnection={HidePassword(validator.Parameters.SqlConnection)}, SifraPreduzeca={validator.Parameters.SifraPreduzeca}, JezikId={validator.Parameters.JezikId}, PutanjaServisa={validator.Parameters.PutanjaServisa}, FkOrgJedinica={validator.Parameters.FkOrgJedinica}, BrojKase={validator.Parameters.BrojKase}, PaperSize={validator.Parameters.PaperSize}, DefaultSDCType={Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.TipServisa}");
    }

    /// <summary>
    /// Case-insensitive, and $1 keeps the key's original casing. For example, "data source=s;PWD =
    /// x;" becomes "data source=s;PWD=***;".
    /// </summary>
    private static string HidePassword(string sqlConnection)
    {
      if (string.IsNullOrEmpty(sqlConnection)) return sqlConnection;
      return Regex.Replace(sqlConnection, "(password|pwd)\\s*=[^;]*", "$1=***", RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// PaymentsPos2PU is read from FiscalizationOnLineConfiguration, so that configuration must be
    /// non-null. With no certificate, PAK, serial and proxy settings go in as null and the timeout
    /// as 60.
    /// </summary>
    private IDictionary<SDCType, string> OnInitialize()
    {
      IDictionary<SDCType, string> initResult = Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.Initialize(
        validator.Parameters.SqlConnection,
        validator.Parameters.SifraPreduzeca,
        validator.Parameters.JezikId,
        validator.Parameters.PutanjaServisa,
        validator.Parameters.FkOrgJedinica,
        validator.Parameters.BrojKase,
        validator.Parameters.FiscalizationOnLineConfiguration.PaymentsPos2PU,
        validator.Parameters.PaperSize,
        validator.CertificateVpfrInit == null ? null : validator.CertificateVpfrInit.Pak,
        validator.CertificateVpfrInit == null ? null : validator.CertificateVpfrInit.Serial,
        validator.CertificateVpfrInit == null ? 60 : validator.CertificateVpfrInit.VsdcProxyTimeOut,
        validator.CertificateVpfrInit == null ? null : validator.CertificateVpfrInit.VsdcProxyAddress,
        validator.CertificateVpfrInit == null ? null : validator.CertificateVpfrInit.VsdcProxyUserName,
        validator.CertificateVpfrInit == null ? null : validator.CertificateVpfrInit.VsdcProxyPassword
      );

      // Runs after the helper's Initialize, and runs again each time an EsirInternalInitialize is
      // constructed.
      IEsirDataManager esirDataManager = new EsirDataManager();
      esirDataManager.SetUserDeviceName(validator.Parameters.UserDeviceName);
      esirDataManager.LPFRLicencing(validator.Parameters.ActivateLicence);
      return initResult;
    }
  }

  internal class EsirDataManager: IEsirDataManager
  {
    /// <summary>
    /// Writes the device name only when the helper has none cached, and a null or empty buffer
    /// skips the write. The outcome is only logged and never returned.
    /// </summary>
    public void SetUserDeviceName(string buffer)
    {
      string cachedUserDeviceName;
      // A failure to read the cached name is treated as an empty name, which allows the write to
      // proceed.
      try
      {
        cachedUserDeviceName = Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.EsirData.UserDeviceName;
      }
      catch
      {
        Logger.Log.Info(string.Format("Exception was thrown while parsing AlbenoFiscalHelperSrb.EsirData.UserDeviceName"));
        cachedUserDeviceName = string.Empty;
      }

      if (string.IsNullOrEmpty(cachedUserDeviceName))
      {
        if (string.IsNullOrEmpty(buffer))
        {
          Logger.Log.Info(string.Format("Input buffer is {0}; SetUserDeviceName {1}:", "null / empty", "aborted"));
        }
        else
        {
          Logger.Log.Info("calling SetUserDeviceName method /UserDeviceName is null or empty/");
          var xme = Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.SetUserDeviceName(buffer);
          if (xme.IsOK)
          {
            Logger.Log.Info(string.Format("SetUserDeviceName method finished; UserDeviceName set to: {0}", buffer));
          }
          else
            Logger.Log.Info(string.Format("SetUserDeviceName method finished with errors; UserDeviceName NOT set to: {0}", buffer));
        }
      }
    }

    /// <summary>
    /// When activate is false, only a log line is written. Otherwise the result's IsOK is logged
    /// and not returned.
    /// </summary>
    public void LPFRLicencing( bool activate)
    {
      if (activate)
      {
        Logger.Log.Info("Enterning LPFRLicencing method");
        var xme = Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.LPFRLicencing();
        Logger.Log.Info(string.Format("LPFRLicencing method finished; getResponse.IsOK: {0}", xme.IsOK));
      }
      else
        Logger.Log.Info(string.Format("LPFRLicencing skipped, activate licence parameter was false"));
    }
  }
}
