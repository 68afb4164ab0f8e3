/*
 * Contract that hands an Adapter to the back office together with podsistem, machine name,
 * platform and version.
 */
using System.CodeDom.Compiler;
using System.Web.Services;
using Albeno.Pos.Configuration;
namespace Albeno.Pos.Hosts;

internal interface IBackOfficeCommunicationAdapter {
    void Adapters(short podsistem, string machineName, string platform, string version, Adapter adapter);
}
