/*
 * Parses a config string into a StringParse, using two defaults and a StringParseType for each.
 */
namespace Albeno.Pos.Hosts
{
    interface IStringParserWithSplitter
    {
        StringParse Parse( string config, string parameterDefault1, string parameterDefault2, StringParseType StringParseType1, StringParseType StringParseType2);
    }
}
