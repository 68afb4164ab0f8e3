/*
 * Maps configuration, invoice, secure-element, last-invoice, monitoring and notification-setting
 * entities onto a SQLite database through Entity Framework Core. The context can be built from a
 * raw connection string, which OnConfiguring later hands to UseSqlite, or from prepared options,
 * which OnConfiguring leaves untouched. OnModelCreating declares indexes, database-generated keys
 * and SQL default values that the database supplies when an insert leaves a column out.
 */
using Microsoft.EntityFrameworkCore;

namespace SYVEREL.Database
{
    public class SYVERELContext : DbContext
    {
        /// <summary>
        /// Set only by the string constructor; the other two constructors leave it null.
        /// </summary>
        string CS;
        public SYVERELContext(string connectionString)
        {
            this.CS = connectionString;
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // IsConfigured is true when options arrived through the options constructor, so the
            // provider given there wins and CS is ignored.
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseSqlite(this.CS);
            }
        }
        public SYVERELContext()
        {
        }

        public SYVERELContext(DbContextOptions<SYVERELContext> options)
            : base(options)
        {
        }

        public virtual DbSet<Configuration> Configuration { get; set; }
        public virtual DbSet<Invoices> Invoices { get; set; }
        public virtual DbSet<SecureElement> SecureElement { get; set; }
        public virtual DbSet<LastInvoice> LastInvoices { get; set; }
        public virtual DbSet<Monitoring> Monitoring { get; set; }
        public virtual DbSet<NotificationConfiguration> NotificationConfiguration { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Configuration>(entity =>
            {
                // Being unique, no two Configuration rows may carry the same DatabaseVersion.
                entity.HasIndex(e => e.DatabaseVersion)
                    .IsUnique();

                // Text columns default to an empty string in SQL, so rows inserted without them
                // still hold a value.
                entity.Property(e => e.CardReaderName).HasDefaultValueSql("''");

                entity.Property(e => e.HardwareVersion).HasDefaultValueSql("''");

                entity.Property(e => e.LastInvoiceNumber).HasDefaultValueSql("''");

                // Default port 9000; the period columns below are in seconds, so 1200 is 20
                // minutes and 300 is 5 minutes.
                entity.Property(e => e.WebSitePort).HasDefaultValueSql("9000");

                entity.Property(e => e.OnlineAuditPeriodSeconds).HasDefaultValueSql("1200");

                entity.Property(e => e.ProxyPath).HasDefaultValueSql("''");

                entity.Property(e => e.ProxyUsername).HasDefaultValueSql("''");

                entity.Property(e => e.ProxyPassword).HasDefaultValueSql("''");

                entity.Property(e => e.TimerPeriodSeconds).HasDefaultValueSql("300");
            });

            modelBuilder.Entity<Invoices>(entity =>
            {
                // This is an ordinary index that happens to be named PK_Invoices; it is not marked
                // unique.
                entity.HasIndex(e => e.Id)
                    .HasName("PK_Invoices");

                entity.HasIndex(e => e.RequestId)
                    .HasName("IX_Invoices");

                // The database assigns Id when a row is inserted.
                entity.Property(e => e.Id).ValueGeneratedOnAdd();
            });

            modelBuilder.Entity<SecureElement>(entity =>
            {
                // Unique, so each Uid can appear in only one SecureElement row.
                entity.HasIndex(e => e.Uid)
                    .HasName("PK_SecureElement")
                    .IsUnique();

                entity.Property(e => e.BusinessName).HasDefaultValueSql("''");

                entity.Property(e => e.LocationName).HasDefaultValueSql("''");

                entity.Property(e => e.Tin).HasDefaultValueSql("''");

                entity.Property(e => e.Address).HasDefaultValueSql("''");

                entity.Property(e => e.District).HasDefaultValueSql("''");
                
            });

            modelBuilder.Entity<LastInvoice>(entity =>
            {

                // A non-unique index that speeds lookups by RequestId.
                entity.HasIndex(e => e.RequestId)
                    .HasName("IX_LastInvoice");

                entity.Property(e => e.Id).ValueGeneratedOnAdd();
            });

            modelBuilder.Entity<Monitoring>(entity =>
            {
                entity.Property(e => e.MonitorPath).HasDefaultValueSql("'http://mon.albeno.example'");

                entity.Property(e => e.UserDeviceName).HasDefaultValueSql("''");

                // 3600 seconds gives an hourly monitoring period by default.
                entity.Property(e => e.MonitorPeriodSeconds).HasDefaultValueSql("3600");

                entity.Property(e => e.Id).ValueGeneratedOnAdd();
            });

            modelBuilder.Entity<NotificationConfiguration>(entity =>
            {
                // New notification rows get Setting 1 unless a value is supplied.
                entity.Property(e => e.Setting).HasDefaultValueSql("1");

            });
        }
    }
}
