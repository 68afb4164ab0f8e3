/*
 * Plain clerk record: Ptr identifies the clerk when totals are matched, Defaultni marks the
 * default clerk, and TotalCount and TotalValue accumulate sales.
 */
namespace Albeno.Pos
{
    internal class Clerk:IClerk
    {
        public int Ptr { get; set; }
        public string IdClerk { get; set; }
        public string NameClerk { get; set; }
        public string LastNameClerk { get; set; }
        public decimal TotalValue { get; set; }
        public decimal TotalCount { get; set; }
        public bool Defaultni { get; set; }
        public Errors Error { get; set; }
    }
}
