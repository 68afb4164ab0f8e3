/*
 * Sets how GetEftPayment matches card types to ECR payment methods. It appends Suffix to the card
 * type and replaces Delimiter with Replacer in the matched name.
 */
namespace Albeno.Pos.UI.Forms
{
    public static class ParsingModelFactory
    {
        public static ParsingModel Create(int model)
        {
            switch (model)
            {
                // Model 1 adds no suffix and replaces " - " with itself, so names stay as they
                // are. Any other value uses "#~" as the delimiter and "#~PWCB" as the suffix.
                case 1: return new ParsingModel(" - ");

                default: return new ParsingModel(" - ", "#~", "#~PWCB");
            }
        }
    }

    public class ParsingModel
    {
        public ParsingModel(string replacer)
            : this(replacer, " - ", string.Empty) { }

        public ParsingModel(string replacer, string delimiter, string suffix)
        {
            Replacer = replacer;
            Delimiter = delimiter;
            Suffix = suffix;
        }

        public string Replacer { get; private set; }
        public string Delimiter { get; private set; }
        public string Suffix { get; private set; }
    }
}
