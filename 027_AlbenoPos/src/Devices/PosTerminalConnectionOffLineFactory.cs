/*
 * Chooses how a terminal connection failure is handled. The BankSoft terminal gets the variant
 * that turns connection exceptions into an Errors message; every other terminal gets the variant
 * that lets them reach the caller.
 */
using System;

namespace Albeno.Pos.Devices
{
    class PosTerminalConnectionOffLineFactory
    {
        internal IPosTerminalConnectionOffLine Create(IPosTerminalConfiguration terminalConfiguration, IPosTerminal posTerminal)
        {            
            // The name is lower-cased first, so "BankSoft" or "BANKSOFT" also match, unlike the
            // exact match in DefaultPosTerminalFactory.
            if (terminalConfiguration.Name.ToLower()== "banksoft")
            {
                return new PosTerminalConnectionOffLine(posTerminal);
            }
            else
            {
                return new PosTerminalConnection(posTerminal);
            }            
         }
    }
}
