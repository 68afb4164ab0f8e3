/*
 * Reference helper that carries the reference id and time taken from the basket. The factory
 * returns it when an invoice response exists, and it never asks for printing through the service.
 */
using System;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Hosts
{
  internal class DocumentReferenceFiscSrb : IDocumentReferenceHelper
  {
    private string referenceId;

    private DateTime referenceDatetime;

    private ITextBoxBufferAddOn wrapOn;

    internal DocumentReferenceFiscSrb(string referenceId, DateTime referenceDatetime)
    {
      this.referenceId = referenceId;
      this.referenceDatetime = referenceDatetime;
    }

    public string ReferenceId
    {
      get { return referenceId; }
    }

    public DateTime ReferenceDateTime
    {
      get
      {
        return referenceDatetime;
      }
    }

    public bool PrintViaService
    {
      get { return false; }
    }
  }
}
