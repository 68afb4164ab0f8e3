/*
 * Computes a local password string and says whether a dialog should be used.
 */
using System;
using System.Security.Cryptography;

namespace Albeno.Pos
{
    internal interface ILocalPasswordCalculator
    {
        string Calculate();
        Boolean UseDialog { get; }
    }
}
