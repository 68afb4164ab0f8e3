/*
 * Read-only reference record. It holds a DocumentReferenceType, typed Podatak values (Int32,
 * Int64, decimal, two strings and two DateTimes), KorId, DocumentId and the IsReferenceDocId flag.
 */
namespace Albeno.Pos.Hosts
{
    using System;

    interface IDocumentReference
    {
        DocumentReferenceType ReferenceType { get; }
        Int32 PodatakInt { get; }
        Int64 PodatakBigint { get; }
        decimal PodatakNumeric { get; }
        string PodatakString1 { get; }
        string PodatakString2 { get; }
        DateTime PodatakDatetime1 { get; }
        DateTime PodatakDatetime2 { get; }
        Int32 KorId { get; }
        Int64 DocumentId { get; }
        bool IsReferenceDocId { get; }
    }

}
