/*
 * Performs a card insert step using the IFiscal that is passed in.
 */
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos
{
    internal interface ICardInsert
    {
        void Insert(IFiscal fiscal);
    }
}
