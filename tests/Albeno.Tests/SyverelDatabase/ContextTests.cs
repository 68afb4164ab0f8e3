using System;
using System.IO;
using System.Linq;
using SYVEREL.Database;
using Xunit;

namespace Albeno.Tests.SyverelDatabase
{
    public class ContextTests
    {
        [Fact]
        public void InvoiceAndLogRowsAreWrittenAndReadBack()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using (var db = new SYVERELContext("Data Source=" + Path.Combine(folder, "pfr.db")))
                {
                    db.Database.EnsureCreated();
                    db.Invoices.Add(new Invoices { RequestId = "r1", InvoiceRequest = "{}", InvoiceResponse = "{}", AuditPackage = "a", Uid = "UID1", InvoiceNumber = 7 });
                    db.SaveChanges();
                }
                using (var db = new SYVERELContext("Data Source=" + Path.Combine(folder, "pfr.db")))
                    Assert.Equal(7, db.Invoices.Single(i => i.Uid == "UID1").InvoiceNumber);

                using (var log = new LogContext("Data Source=" + Path.Combine(folder, "log.db")))
                {
                    log.Database.EnsureCreated();
                    log.Log.Add(new Log { Date = DateTime.Now, Level = "INFO", Logger = "Engine", Message = "started", Exception = "" });
                    log.SaveChanges();
                    Assert.True(log.Log.Single().Id > 0);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
