/*
 * Holds a draft message's header, body text and footer, which are fixed once constructed.
 */
using Albeno.Pos.SCO;

namespace Albeno.Pos {
    #region Draft Message Class.
    internal class DraftMessage {
        #region Members.
        private readonly string header;
        private readonly string message;
        private readonly string footer;
        #endregion

        #region Constructors.
        /// <summary>
        /// This constructor sets no footer, so Footer returns null for messages built through it.
        /// </summary>
        public DraftMessage(string header, string message) {
            this.header = header;
            this.message = message;
        }
        /// <summary>
        /// Chains to the two-argument constructor so header and message are set before the footer.
        /// </summary>
        public DraftMessage(string header, string message, string footer)
            : this(header, message) {
            this.footer = footer;
        }
        #endregion

        #region Accessors.
        public string Header {
            get {
                return this.header;
            }
        }
        public string Message {
            get {
                return this.message;
            }
        }
        public string Footer {
            get {
                return this.footer;
            }
        }
        #endregion
    }
    #endregion
}
