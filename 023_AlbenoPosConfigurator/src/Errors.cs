/*
 * Holds an error as either an index into Strings.List or a text. Message prefers the text, then
 * the indexed string, and finally the number itself. For example, Ptr -1 gives "-1", and the text
 * constructor leaves Ptr at 0.
 */
namespace Albeno.Pos.Configurator {
    #region Using Directives

    using Albeno.Pos.Configurator.UI;

    #endregion

    internal class Errors {
        #region Member Variables

        private string _Message;
        public int Ptr;

        #endregion

        #region Constructors

        public Errors(int ptr) {
            Ptr = ptr;
        }

        public Errors(string message) {
            _Message = message;
        }

        #endregion

        #region Properties

        public string Message {
            get {
                return (_Message != null) ? _Message : (Ptr >= 0 && Ptr < Strings.List.Length) ? Strings.List[Ptr] : Ptr.ToString();
            }
            set {
                _Message = value;
            }
        }

        #endregion
    }
}
