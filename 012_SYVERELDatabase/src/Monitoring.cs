/*
 * Maps monitoring settings keyed by ID: a required path, device name and period in seconds, plus a
 * LastMonitorAudit time that stays null until one is stored.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SYVEREL.Database
{
    public class Monitoring
    {
        [Required] public string MonitorPath { get; set; }

        [Required] public string UserDeviceName { get; set; }

        [Required] public int MonitorPeriodSeconds { get; set; }

        public DateTime? LastMonitorAudit { get; set; }

        [Key]
        [Column("ID")]
        public long Id { get; set; }
    }
}
