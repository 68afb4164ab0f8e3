/*
 * Declares the same advance-processing actions, with codes 915, 909 and 9999 set explicitly.
 */
using System;

namespace Albeno.Pos.UI.Forms
{
    internal enum ProcessAdvancesType
    {
        Fiscalize = 915,
        Void = 909,
        VoidedAdvance = 9999
    }
}
