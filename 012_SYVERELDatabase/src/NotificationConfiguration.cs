/*
 * Maps a named numeric setting keyed by ID, where Name and the long Setting value are both
 * required.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SYVEREL.Database
{
    public class NotificationConfiguration
    {
        [Required]
        [Key]
        [Column("ID")]
        public long Id { get; set; }
        [Required] public string Name { get; set; }

        [Required] public long Setting { get; set; }
    }
}
