/*
 * Finishes a document for the given total and returns an Errors result.
 */
using System;

namespace Albeno.Pos
{
    internal interface IDocumentOnReceipt
    {
        Errors DocumentFinish(Decimal Total);
    }
}
