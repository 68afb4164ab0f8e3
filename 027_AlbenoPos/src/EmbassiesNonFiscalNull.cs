/*
 * Used when no embassy model applies: printing accepts the draft and extra text and outputs
 * nothing.
 */
namespace Albeno.Pos
{
  class EmbassiesNonFiscalNull : IEmbassiesNonFiscal
  {
    internal EmbassiesNonFiscalNull()
    {
    }

    #region IEmbassiesNonFiscal Members

    public void PrintNonFiscal(Draft draft, System.Collections.Generic.List<string> additionalText)
    {
    }

    #endregion
  }
}
