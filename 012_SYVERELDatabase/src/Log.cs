/*
 * Maps one log entry keyed by Id with a required date, level, logger and message; Exception is
 * optional and may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SYVEREL.Database
{
    public class Log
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
