/*
 * Read-only values: a PrintViaService flag, a ReferenceId string and a ReferenceDateTime.
 */
namespace Albeno.Pos.Hosts
{
    using System;

    interface IDocumentReferenceHelper
    {
        bool PrintViaService { get; }
        string ReferenceId { get; }
        DateTime ReferenceDateTime { get; }
    }
}
