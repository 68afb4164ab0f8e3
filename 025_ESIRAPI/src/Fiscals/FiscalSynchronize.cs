/*
 * Turns one prefixed text line, such as "@BrojKase=3", into a key/value pair and exposes where
 * fiscal logs are kept. Parser checks the line against nine fixed markers. No marker is a prefix
 * of another, so the returned dictionary holds at most one entry, keyed by the marker name without
 * "@" and "=". It is empty when nothing matches. Path is the application's base directory,
 * captured once in the constructor, and FolderLog is the fixed subfolder name. Both are read-only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using Newtonsoft.Json;

namespace ESIR_API.Fiscals
{
    class FiscalSynchronize : ILogSynchronize
    {
        private const string tipOperacije = "@TipOperacije=";
        private const string pk_Guid = "@Pk_Guid=";
        private const string ikof = "@IKOF=";
        private const string jikr = "@JIKR=";
        private const string verifyUrl = "@VerifyUrl=";
        private const string id_RacunaIliSesije = "@ID_RacunaIliSesije=";
        private const string fk_OrgJedinica = "@FK_OrgJedinica=";
        private const string radniDan = "@RadniDan=";
        private const string brojKase = "@BrojKase=";

        /// <summary>
        /// Set from AppDomain.CurrentDomain.BaseDirectory in the constructor and not changed
        /// afterwards.
        /// </summary>
        private string path;
        private string folderLog = "FiscalLogs";


        internal FiscalSynchronize()
        {
            path = AppDomain.CurrentDomain.BaseDirectory;
        }

        public IDictionary<string, string> Parser(string buffer)
        {
            IDictionary<string, string> dictionary = new Dictionary<string, string>();

            if (buffer.StartsWith(tipOperacije))
            {
                dictionary.Add("tipOperacije", buffer.Replace(tipOperacije, string.Empty));
            }
            if (buffer.StartsWith(pk_Guid))
            {
                dictionary.Add("pk_Guid", buffer.Replace(pk_Guid, string.Empty));
            }
            if (buffer.StartsWith(ikof))
            {
                dictionary.Add("ikof", buffer.Replace(ikof, string.Empty));
            }
            if (buffer.StartsWith(jikr))
            {
                dictionary.Add("jikr", buffer.Replace(jikr, string.Empty));
            }
            if (buffer.StartsWith(verifyUrl))
            {
                dictionary.Add("verifyUrl", buffer.Replace(verifyUrl, string.Empty));
            }
            if (buffer.StartsWith(id_RacunaIliSesije))
            {
                dictionary.Add("id_RacunaIliSesije", buffer.Replace(id_RacunaIliSesije, string.Empty));
            }
            if (buffer.StartsWith(fk_OrgJedinica))
            {
                dictionary.Add("fk_OrgJedinica", buffer.Replace(fk_OrgJedinica, string.Empty));
            }
            if (buffer.StartsWith(radniDan))
            {
                dictionary.Add("radniDan", buffer.Replace(radniDan, string.Empty));
            }
            if (buffer.StartsWith(brojKase))
            {
                dictionary.Add("brojKase", buffer.Replace(brojKase, string.Empty));
            }

            return dictionary;
        }

        public string Path
        {
            get
            {
                return path;
            }
        }

        public string FolderLog
        {
            get
            {
                return folderLog;
            }
        }
    }
}
