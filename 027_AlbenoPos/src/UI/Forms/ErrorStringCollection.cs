/*
 * Pairs an Errors value with a StringCollection in one holder whose references are fixed at
 * construction. Each single-argument constructor leaves the other member null, so readers must
 * check which one is set.
 */
using System.Collections.Specialized;

namespace Albeno.Pos.UI.Forms
{
    internal class ErrorStringCollection
    {
      internal readonly StringCollection document;
      internal readonly Errors error;
      internal ErrorStringCollection(Errors error, StringCollection document)
      {
        this.error = error;
        this.document = document;
      }

      internal ErrorStringCollection(StringCollection document) : this(null, document) {}
      internal ErrorStringCollection(Errors error) : this(error, null) {}

      internal Errors Error
      {
        get {return error;}
      }

      internal StringCollection Document
      {
        get {return document;}
      }
    }
}
