/*
 * Chooses the server backend from configuration: ServerType "sql" gives Sql and "webservice" gives
 * WebService.
 */
using System;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Hosts
  {
  class Servers
    {
    public static IServer Get(IServerConfiguration configuration,Host host)
      {
        try
          {
          if (configuration.ServerType == "sql")
            {
            return new Sql(host, configuration.InstanceName, (uint)configuration.Logon);
            }
          else if (configuration.ServerType == "webservice")
            {
            return new WebService(host, configuration.InstanceName, (uint)configuration.Logon);
            }
          }
        catch (Exception e) { Logger.Log.Error("Albeno.Pos.Hosts.Servers.Get()", e); }
      // Reached for any other or differently cased ServerType, or after an exception has been
      // logged.
      return null;
      }
    }
  }
