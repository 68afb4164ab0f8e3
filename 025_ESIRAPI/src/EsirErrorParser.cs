/*
 * Turns the status codes reported by the fiscal device into a single Errors object, or null when
 * startup may continue. Each code is normalized and looked up through LpfrMessage, and the
 * messages in Error state are joined into one text. Two code combinations override this: a lone
 * 1300 always becomes a smart-card-missing error, and the pair 1500 with 2400 suppresses every
 * error.
 */
using System;
using System.Collections.Generic;
using Albeno.Fiscal.Srb;
namespace ESIR_API
{
  internal class EsirErrorParser
  {
    internal static Errors CheckGetStatusMessages(List<string> gsList)
    {
      // A null or empty list means nothing to report, so the result is null.
      if (gsList == null || gsList.Count == 0) return null;

      string errorMessage = string.Empty;
      foreach (string sMessageCode in gsList)
      {
        // Trims the code and strips slashes and double quotes, so the text "\"1300\"" becomes
        // 1300.
        string messageCode = sMessageCode.Trim().Replace("/", "").Replace("\"", "");
        var messages = LpfrMessage.GetMessages(messageCode.Trim().Replace("/", "").Replace("\"", ""));
        // Codes that LpfrMessage does not recognise are skipped.
        if (messages == null) continue;
        // The check depends on the whole list rather than the current code, so it triggers on the
        // first recognised code whenever the list holds exactly one 1300.
        if (Exceptional1300(gsList) == true)
        {
          Logger.Log.Info($"EsirErrorParser.CheckGetStatusMessages >> Exceptional1300 << MessageState={messages.MessageState} forced AS ERROR to prevent pin on AlbenoFiscalHelperSrb.GetStatus,Message={messages.Message}");
          return new Errors(LpfrMessagesType.SmartCardNotPresent.Message, ErrorType.ServiceAuthentication);
        }
        Logger.Log.Info($"EsirErrorParser.CheckGetStatusMessages MessageState={messages.MessageState},Message={messages.Message}");
        if (messages.MessageState != LpfrMessagesState.Error)
        {
          continue;
        }
        // Each error message ends with a newline, so two errors produce two lines.
        errorMessage += $"{messages.Message}{Environment.NewLine}";
      }
      bool allowPinEntry = AllowPinEntryOnInit(gsList);
      // A 1500 plus 2400 combination returns null even when error messages were collected.
      if (string.IsNullOrEmpty(errorMessage) || allowPinEntry == true) return null;
      return new Errors(errorMessage, ErrorType.ServiceAuthentication);
    }
    
    /// <summary>
    /// True only when a normalized 1300 is present and the raw list has exactly one entry. For
    /// example, ["1300"] gives true, but ["1300","2100"] gives false.
    /// </summary>
    private static bool Exceptional1300(List<string> gsList)
    {
      bool exceptional1300=false;
      foreach (string sMessageCode in gsList)
      {
        string messageCode = sMessageCode.Trim().Replace("/", "").Replace("\"", "");
        if (messageCode == "1300")
        {
          exceptional1300 = true;
        }
      }
      return exceptional1300 && gsList.Count == 1;
    }
    
    /// <summary>
    /// True only when both 1500 and 2400 appear after normalization, in any order.
    /// </summary>
    private static bool AllowPinEntryOnInit(List<string> gsList)
    {
      bool inited = false;
      bool allowInit = false;
      foreach (string sMessageCode in gsList)
      {
        string messageCode = sMessageCode.Trim().Replace("/", "").Replace("\"", "");
        if (messageCode == "1500")
        {
          inited = true;
        }
        if (messageCode == "2400")
        {
          allowInit = true;
        }
      }
      return inited && allowInit; 
    }
  }
}
