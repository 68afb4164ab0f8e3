/*
 * Holds one document reference (a reference type, a document id, one string and one date value,
 * and a flag) and exposes it read-only through IDocumentReference.
 */
using System;

namespace Albeno.Pos.Hosts
{
  internal class DocumentReference : IDocumentReference
  {
    private DocumentReferenceType referenceType;

    private int podatakInt;

    private long podatakBigint;

    private decimal podatakNumeric;

    private string podatakString1;

    private string podatakString2;

    private DateTime podatakDatetime1;

    private DateTime podatakDatetime2;

    private int korId;

    private long documentId;

    private bool isReferenceDocId;

    /// <summary>
    /// Only documentId, referenceType, podatakString1, podatakDatetime1 and isReferenceDocId come
    /// from the caller. Nothing in this class assigns the other podatak fields, so they keep their
    /// defaults of 0, null and DateTime.MinValue.
    /// </summary>
    internal DocumentReference(long documentId, DocumentReferenceType referenceType, string podatakString1, DateTime podatakDatetime1, bool isReferenceDocId)
    {
      this.documentId = documentId;
      this.referenceType = referenceType;
      this.podatakString1 = podatakString1;
      this.podatakDatetime1 = podatakDatetime1;
      // KorId is fixed at 1 for every reference built through this constructor.
      this.korId = 1;
      this.isReferenceDocId = isReferenceDocId;
    }

    public DocumentReferenceType ReferenceType
    {
      get { return referenceType; }
    }

    public int PodatakInt
    {
      get { return podatakInt; }
    }

    public long PodatakBigint
    {
      get { return podatakBigint; }
    }

    public decimal PodatakNumeric
    {
      get { return podatakNumeric; }
    }

    public string PodatakString1
    {
      get { return podatakString1; }
    }

    public string PodatakString2
    {
      get { return podatakString2; }
    }

    public DateTime PodatakDatetime1
    {
      get { return podatakDatetime1; }
    }

    public DateTime PodatakDatetime2
    {
      get { return podatakDatetime2; }
    }

    public int KorId
    {
      get { return korId; }
    }

    public long DocumentId
    {
      get { return documentId; }
    }

    public bool IsReferenceDocId
    {
      get { return isReferenceDocId; }
    }
  }
}
