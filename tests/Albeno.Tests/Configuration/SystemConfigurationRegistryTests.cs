using System;
using Albeno.Pos.Configuration;
using Microsoft.Win32;
using Xunit;

namespace Albeno.Tests.Configuration
{
    public class SystemConfigurationRegistryTests
    {
        [Theory]
        [InlineData(ConfigurationDomainType.Pos, @"Software\Albeno\Pos")]
        [InlineData(ConfigurationDomainType.Agent, @"Software\Albeno\Pos\Agent")]
        public void ValuesAreKeptUnderTheDomainKey(ConfigurationDomainType domain, string path)
        {
            ISystemConfigurationManager manager = new ConfigurationManagerFactory(null).Create(domain);
            var when = new DateTime(2024, 3, 5, 14, 7, 9);
            try
            {
                Assert.Equal(-1, manager.GetInt32("test.int32"));
                Assert.Equal(-1L, manager.GetInt64("test.int64"));
                Assert.Null(manager.GetString("test.string"));
                Assert.Equal(DateTime.MinValue, manager.GetDateTime("test.date"));

                manager.SetInt32("test.int32", 42);
                manager.SetInt64("test.int64", 5000000000L);
                manager.SetString("test.string", "127.0.0.1");
                manager.SetDateTime("test.date", when);

                Assert.Equal(42, manager.GetInt32("test.int32"));
                Assert.Equal(5000000000L, manager.GetInt64("test.int64"));
                Assert.Equal("127.0.0.1", manager.GetString("test.string"));
                Assert.Equal(when, manager.GetDateTime("test.date"));
                manager.SetValueCustom("test.string", "pos.version", 1);
                Assert.Equal("pos.version", manager.GetString("test.string"));
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
                    Assert.Equal("42", key.GetValue("test.int32"));
            }
            finally
            {
                foreach (string name in new[] { "test.int32", "test.int64", "test.string", "test.date" })
                    manager.RemoveTag(name);
            }
            Assert.Null(manager.GetString("test.string"));
        }
    }
}
