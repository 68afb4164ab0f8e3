using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    internal class OldSessionManager
    {
        private string buffer;
        private Host host;
        private IList<SessionBasics> sessionBasics;

        internal OldSessionManager(Host host, string buffer)
        {
            this.buffer = buffer;
            this.host = host;
        }

        internal void OldSessionLocals(IWin32Window owner)
        {
            //DA LI NEKO DRUGI IMA ULOGOVANU SESIJU NA KASI
            //AKO IHA PRIKAZ IMENA I DATUMA PRIJAVE
            //SETOVANI userLocals ZATVARA
            sessionBasics = new List<SessionBasics>();
            // Lookup errors are ignored, so no leftover-login warning is shown.
            Errors error = host.OldSessionLocals(buffer, sessionBasics);
            //GRESKA U OVA DVA SLUCAJA NIJE BITNA, UKOLIKO DODE DO GRESKE NECE BITI PRIKAZANO OBAVESTENJE O ZAOSTALOJ SESIJI
            if (error != null)
            {
                return;
            }

            //NEMA PODATAKA ZA PRIKAZ
            if (sessionBasics.Count == 0)
            {
                return;
            }

            //PRIKAZ PODATAKA
            string message = string.Empty;

            foreach (var sessionBasic in sessionBasics)
            {
                message += string.Format("{0}{1} - {2}{3}",
                                                    new string(' ', 5),
                                                    sessionBasic.SessionDateTime.ToString("dd.MM.yyyy HH:mm:ss"),
                                                    sessionBasic.CashierName,
                                                    Environment.NewLine);
            }

            if (!string.IsNullOrEmpty(message))
            {
                UI.Forms.MessageAlert.Show(owner, string.Format("{0}{1}{2}{1}{1}{3}",
                                            "IMATE ZAOSTALU PRIJAVU NA KASI.",
                                            Environment.NewLine,
                                            "PRIJAVA ĆE BITI AUTOMATSKI ZATVORENA NAKON VAŠE POTVRDE!",
                                            message
                                            ));

                // The first leftover session's password, trimmed, replaces the input buffer so
                // that login can be closed automatically.
                buffer = sessionBasics[0].CashierPassword.Trim();
            }
        }

        internal string TextInputStartBuffer
        {
            get { return buffer; }
        }
    }
}
