/*
 * Reads one line of a fiscal log and turns it into a key/value pair when the line starts with one
 * of nine known "@Name=" markers. No marker is a prefix of another, so a line adds at most one
 * entry, and a line matching none gives an empty dictionary. Path is the application's base
 * directory and FolderLog is "FiscalLogs".
 */
using Albeno.Fiscal.Hubie;
using log4net;

namespace ESIR_API.Fiscals
{
    internal class FiscalSynchronize : ILogSynchronize
    {
        const string tipOperacije = "@TipOperacije=";
        const string pk_Guid = "@Pk_Guid=";
        const string ikof = "@IKOF=";
        const string jikr = "@JIKR=";
        const string verifyUrl = "@VerifyUrl=";
        const string id_RacunaIliSesije = "@ID_RacunaIliSesije=";
        const string fk_OrgJedinica = "@FK_OrgJedinica=";
        const string radniDan = "@RadniDan=";
        const string brojKase = "@BrojKase=";
        string path; string folderLog = "FiscalLogs"; internal FiscalSynchronize() { path = System.AppDomain.CurrentDomain.BaseDirectory; }

        public System.Collections.Generic.IDictionary<string, string> Parser(string buffer)
        {
            System.Collections.Generic.IDictionary<string, string> data = new System.Collections.Generic.Dictionary<string, string>();
            if (buffer.StartsWith(tipOperacije)) data.Add("tipOperacije", buffer.Replace(tipOperacije, string.Empty));
            if (buffer.StartsWith(pk_Guid)) data.Add("pk_Guid", buffer.Replace(pk_Guid, string.Empty));
            if (buffer.StartsWith(ikof)) data.Add("ikof", buffer.Replace(ikof, string.Empty));
            if (buffer.StartsWith(jikr)) data.Add("jikr", buffer.Replace(jikr, string.Empty));
            if (buffer.StartsWith(verifyUrl)) data.Add("verifyUrl", buffer.Replace(verifyUrl, string.Empty));
            if (buffer.StartsWith(id_RacunaIliSesije)) data.Add("id_RacunaIliSesije", buffer.Replace(id_RacunaIliSesije, string.Empty));
            if (buffer.StartsWith(fk_OrgJedinica)) data.Add("fk_OrgJedinica", buffer.Replace(fk_OrgJedinica, string.Empty));
            if (buffer.StartsWith(radniDan)) data.Add("radniDan", buffer.Replace(radniDan, string.Empty));
            if (buffer.StartsWith(brojKase)) data.Add("brojKase", buffer.Replace(brojKase, string.Empty));
            return data;
        }

        public string Path
        {
            get { return path; }
        }

        public string FolderLog
        {
            get { return folderLog; }
        }
    }
}
