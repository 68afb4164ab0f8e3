/*
 * Pushes configuration-change events to SignalR clients and runs a few device actions on request.
 * Notify(e) broadcasts a given event to every client, while the other methods build a
 * ConfigChangedEventArgs from the shared static Config and send it only to the calling connection.
 * LokalnoIscitavanje briefly points Config.USBDrive at the chosen drive, processes offline
 * commands, exports audit data and reports the outcome. ApplyToken writes a token into Config only
 * after license, state and expiry checks pass.
 */
using System;
using System.Net;
using SYVEREL.Common;
using SYVEREL.Implementation;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;

namespace SYVEREL.Core
{
    public class AlbenoPFRHub : Hub
    {
        /// <summary>
        /// The only method that reaches every connected client; the other methods reply to the
        /// caller alone.
        /// </summary>
        public void Notify(ConfigChangedEventArgs e)
        {
            Clients.All.Notify(e);
        }

        public void Notify()
        {
            ConfigChangedEventArgs e = new ConfigChangedEventArgs();
            e.NewState = Config.SDCState;
            e.ChangeType = ConfigChangedEventArgs.ChangeTypeEnum.NewState;
            Clients.Caller.notify(e);
        }

        public void LokalnoIscitavanje(string drive)
        {
            BaseResponse<string> response = new BaseResponse<string>();
            response.httpStatusCode = HttpStatusCode.OK;
            
            string oldUsbDrive = Config.USBDrive;
            // Only the first character is used, so "E:\\" becomes "E:"; an empty string throws
            // here before any work is done.
            Config.USBDrive = drive[0] + ":";
            BaseResponse<int> res = Implementation.Implementation.ProcessOfflineCommands();
            if (res.IsOK)
            {
                // Runs only if the offline commands succeeded; data1 selects which message is
                // built and data2 is the count.
                BaseResponse<bool, int> res2 = Implementation.Implementation.SendOrExportAudit(false);
                if (res2.IsOK)
                    response.data = string.Format("Procesuirano {0} komandi.", res.data) + "\n" + string.Format(res2.data1 ? "Napravljen arp fajl.\nIzvezeno {0} računa" : "Izvezeno {0} računa.", res2.data2);
                else
                    response.errorMessage = res2.errorMessage;
            }
            else
                response.errorMessage = res.errorMessage;

            // Restores the previous drive so later operations keep using the configured one.
            Config.USBDrive = oldUsbDrive;

            ConfigChangedEventArgs e = new ConfigChangedEventArgs();
            e.ChangeType = ConfigChangedEventArgs.ChangeTypeEnum.ActionInProgress;
            e.StringValue = response.IsOK?response.data:response.errorMessage;
            // ActionInProgress carries the success flag, and StringValue holds either the summary
            // or the error text.
            e.ActionInProgress = response.IsOK;

            Clients.Caller.notify(e);
        }

        public void NotifyNotificationSettings()
        {
            ConfigChangedEventArgs e = new ConfigChangedEventArgs();
            e.ChangeType = ConfigChangedEventArgs.ChangeTypeEnum.NotificationSettings;
            e.NotificationSettings = Config.NotificationSettings;
            Clients.Caller.notify(e);
        }
        
        public void CheckTokenUrl()
        {
            ConfigChangedEventArgs e = new ConfigChangedEventArgs();
            e.ChangeType = ConfigChangedEventArgs.ChangeTypeEnum.RequestAuthenticationTokenUrl;
            if (!string.IsNullOrWhiteSpace(Config.PutanjaTaxCore))
            {
                // When PutanjaTaxCore is blank, StringValue stays unset and the caller still
                // receives the event.
                e.StringValue = Config.PutanjaTaxCore +"/"+ Config.RequestAuthenticationTokenPath;
            }
            Clients.Caller.notify(e);
        }
        
        public void ApplyToken(SYVEREL.Common.RequestAuthenticationTokenResult response)
        {
            // An unlicensed device is moved to UnsuccessfulRegistration and the response is
            // ignored.
            bool licensed = Common.Extensions.CheckLicense(Config.License, Config.UID);
            if (!licensed)
            {
                // ako nije licenciran
                Config.KeepBEConfigProperties = true;
                Config.SDCState = SYVERELState.UnsuccessfulRegistration;
                return;
            }

            if (Config.SDCState != SYVERELState.Production && Config.SDCState != SYVERELState.VerificationMode)
                return;

            if (Config.Token != null)
            {
                // A stored token that has not expired is kept, whatever the response contains.
                if (Config.Token.expiresAt >= DateTime.UtcNow)
                {
                    return;
                }
            }

            if (response == null || !response.IsOK)
            {
                // A failed response is stored only when no token exists; RequsetNewToken is
                // cleared in both branches.
                if (Config.Token == null)
                {
                    Config.Token = response;
                }
                Config.RequsetNewToken = null;
            }
            else
            {
                Config.Token = response;
                Config.RequsetNewToken = null;
            }
        }
    }
}
