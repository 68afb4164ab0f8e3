/*
 * Holds the server settings: server type, instance name, logon type, an integer company code and
 * an agent IP kept as a string. Each is a private field behind a plain get/set property with no
 * validation.
 */
namespace Albeno.Pos.Configuration
{
    class ServerConfiguration : IServerConfiguration
    {
        private string serverType;
        private string instanceName;
        private LogonType logon;
        /// <summary>
        /// 0 until set.
        /// </summary>
        private int companyCode;
        private string agentIp;

        public string ServerType
        {
            get { return serverType; }
            set { serverType = value; }
        }

        public string InstanceName
        {
            get { return instanceName; }
            set { instanceName = value; }
        }

        public LogonType Logon
        {
            get { return logon; }
            set { logon = value; }
        }

        public int CompanyCode
        {
            get { return companyCode; }
            set { companyCode = value; }
        }

        public string AgentIp
        {
            get { return agentIp; }
            set { agentIp = value; }
        }
    }
}
