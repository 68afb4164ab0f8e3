/*
 * Reference helper for documents without a reference: it reports an empty id and
 * DateTime.MinValue, and only decides whether the document prints through the Windows service.
 */
using System;
using System.Text;
using Albeno.Pos.Devices;

namespace Albeno.Pos.Hosts
{
  internal class DocumentReferenceNone : IDocumentReferenceHelper
  {
    private bool printViaService;

    internal DocumentReferenceNone(Host host, bool _drop, IFiscal fiscal)
    {
      // Service printing is considered only for a document that is not dropped and not fiscalized
      // online. The static item must then read exactly "1" or "2"; any other value leaves the flag
      // false.
      if (!_drop && !fiscal.OnLineFiscalization)
      {
        if (host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "1" ||
            host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
        {
          printViaService = true;
        }
      }
    }

    public string ReferenceId
    {
      get { return string.Empty; }
    }

    public DateTime ReferenceDateTime
    {
      get
      {
        return DateTime.MinValue;
      }
    }

    public bool PrintViaService
    {
      get { return printViaService; }
    }
  }
}
