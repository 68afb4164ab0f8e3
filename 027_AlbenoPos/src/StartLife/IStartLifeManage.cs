/*
 * Takes card input through CardInfo, exposes a LifeStartResponse through the read-only Buffer, and
 * offers Reset. The interface on its own fixes no order for these calls.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using log4net;

using Albeno.Commons;
using Albeno.Displays.Ocd.Client;
using Albeno.StartLife;

using Albeno.Pos;
using Albeno.Pos.Devices;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.StartLife
{
    internal interface IStartLifeManage
    {
        void CardInfo(string input);
        void Reset();

        LifeStartResponse Buffer { get; }
    }
}
