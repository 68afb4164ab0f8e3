/*
 * One log record row; [Key] marks Id as the primary key for data-annotation mappers, and only
 * Exception is optional.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SYVEREL.Common
{
    public class LogExport
    {
        [Required]
        [Key]
        public long Id { get; set; }

        [Required]
        public DateTime Date { get; set; }

        [Required]
        public string Level { get; set; }

        [Required]
        public string Logger { get; set; }

        [Required]
        public string Message { get; set; }

        public string Exception { get; set; }
    }
}
