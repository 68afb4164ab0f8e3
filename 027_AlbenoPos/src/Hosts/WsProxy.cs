using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using Microsoft.CSharp;

namespace Albeno.Pos.Hosts
{
    /// <summary>
    /// Calls a method of an ASMX web service (the EpSignal agent) by name, without a proxy compiled
    /// into the till: the service's WSDL is read once per address and its client proxy is built in
    /// memory, then the method is invoked with the arguments given. The callers hand the arguments
    /// in the order of the method's parameters; where they leave some out (the shorter calls to
    /// SignalAgentWeb_IzvrsiKlasicnuSelectProceduru), each argument goes to the next parameter its
    /// type fits and the parameters passed over get null (false, 0).
    /// </summary>
    internal static class WsProxy
    {
        private static readonly Dictionary<string, object> proxies = new Dictionary<string, object>();

        public static object CallWebService(string webServiceAsmxUrl, string serviceName, string methodName, params object[] args)
        {
            object proxy = GetProxy(webServiceAsmxUrl, serviceName);
            MethodInfo method = proxy.GetType().GetMethod(methodName);
            if (method == null)
                throw new MissingMethodException(serviceName, methodName);

            try
            {
                return method.Invoke(proxy, Arguments(method.GetParameters(), args ?? new object[0]));
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        private static object[] Arguments(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length == args.Length)
                return args;

            object[] values = new object[parameters.Length];
            int a = 0;
            for (int p = 0; p < parameters.Length; p++)
            {
                Type type = parameters[p].ParameterType;
                if (a < args.Length && (args[a] == null ? !type.IsValueType : type.IsInstanceOfType(args[a])))
                    values[p] = args[a++];
                else
                    values[p] = type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (a < args.Length)
                throw new ArgumentException(string.Format("{0} of {1} arguments fit no parameter.", args.Length - a, args.Length));
            return values;
        }

        private static object GetProxy(string webServiceAsmxUrl, string serviceName)
        {
            string key = webServiceAsmxUrl + "|" + serviceName;
            lock (proxies)
            {
                object proxy;
                if (proxies.TryGetValue(key, out proxy))
                    return proxy;

                ServiceDescription description;
                using (WebClient client = new WebClient())
                using (Stream stream = client.OpenRead(webServiceAsmxUrl + "?WSDL"))
                {
                    description = ServiceDescription.Read(stream);
                }

                ServiceDescriptionImporter importer = new ServiceDescriptionImporter();
                importer.ProtocolName = "Soap";
                importer.Style = ServiceDescriptionImportStyle.Client;
                importer.AddServiceDescription(description, null, null);

                CodeNamespace codeNamespace = new CodeNamespace();
                CodeCompileUnit unit = new CodeCompileUnit();
                unit.Namespaces.Add(codeNamespace);
                ServiceDescriptionImportWarnings warnings = importer.Import(codeNamespace, unit);
                if ((warnings & (ServiceDescriptionImportWarnings.NoCodeGenerated | ServiceDescriptionImportWarnings.NoMethodsGenerated)) != 0)
                    throw new InvalidOperationException(string.Format("The description of {0} gives no client ({1}).", webServiceAsmxUrl, warnings));

                CompilerParameters compilerParameters = new CompilerParameters(new[] { "System.dll", "System.Xml.dll", "System.Data.dll", "System.Web.Services.dll" });
                compilerParameters.GenerateInMemory = true;
                CompilerResults results;
                using (CSharpCodeProvider provider = new CSharpCodeProvider())
                {
                    results = provider.CompileAssemblyFromDom(compilerParameters, unit);
                }
                if (results.Errors.HasErrors)
                    throw new InvalidOperationException(string.Format("The client of {0} does not compile: {1}", webServiceAsmxUrl, results.Errors[0].ErrorText));

                proxy = results.CompiledAssembly.CreateInstance(serviceName);
                if (proxy == null)
                    throw new InvalidOperationException(string.Format("{0} does not describe the service {1}.", webServiceAsmxUrl, serviceName));
                ((SoapHttpClientProtocol)proxy).Url = webServiceAsmxUrl;

                proxies.Add(key, proxy);
                return proxy;
            }
        }
    }
}
