/*
 * Lists the addresses the local host name resolves to, using the same text for both name and
 * value.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal class LocalIpAddressBindableItem
    {
        private readonly string name;
        private readonly string value;

        public LocalIpAddressBindableItem(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return name; }
        }

        public string Value
        {
            get { return value; }
        }

        public static IList<LocalIpAddressBindableItem> List()
        {
            IList<LocalIpAddressBindableItem> list = new List<LocalIpAddressBindableItem>();
            // Removes a trailing percent sign and digits, the IPv6 scope id, so "fe80::1%12"
            // becomes "fe80::1". IPv4 addresses pass unchanged.
            Regex rx = new Regex(@"\%\d*$");
            string name;

            // Resolution runs on each call, so the list reflects the network setup at that moment.
            foreach (var ip in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                name = rx.Replace(ip.ToString(), String.Empty);
                list.Add(new LocalIpAddressBindableItem(name, name));
            }

            return list;
        }
    }
}
