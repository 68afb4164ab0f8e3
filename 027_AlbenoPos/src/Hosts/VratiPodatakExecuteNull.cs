/*
 * Generator that runs no query: the scalar call always yields null, and the data set call always
 * yields a new empty DataSet.
 */
using System.Data;

namespace Albeno.Pos.Hosts
{
    internal class VratiPodatakExecuteNull : IVratiPodatakExecuteTextWebServiceGenerator 
    {
        public object VratiPodatakExecuteText(string executeText)
        {
            return null;
        }

        public DataSet GetDataSetExeTextConnectionString(string executeText, string xConnectionString)
        {
            return new DataSet();
        }
    }
}
