/*
 * Takes executeText and returns an Object, or, when given xConnectionString as well, returns a
 * DataSet.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Albeno.Pos.Hosts
{
    interface IVratiPodatakExecuteTextWebServiceGenerator
    {
        Object VratiPodatakExecuteText(string executeText);

        DataSet GetDataSetExeTextConnectionString(string executeText, string xConnectionString);
    }
}
