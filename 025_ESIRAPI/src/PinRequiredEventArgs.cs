namespace ESIR_API
{
    using System;

    /// <summary>
    /// Klasa koja predstavlja događaj unosa verifikacionog PIN-a
    /// </summary>
    public class PinRequiredEventArgs : EventArgs
    {
        /// <summary>
        /// Fixed at construction. Buffer carries the entered PIN back, or the journal text on print
        /// events. An empty or null Buffer means no PIN was entered.
        /// </summary>
        private string message;

        /// <summary>
        /// Inicijalizuje novu instancu <see cref="PinRequiredEventArgs"/> klase
        /// </summary>
        /// <param name="message">Ispis koji se prikazuje na ekranu od kada se pozove događaj do odobrenja pravog verifikacionog PIN-a</param>
        public PinRequiredEventArgs(string message)
        {
            this.message = message;
        }

        /// <summary>
        /// Predstavlja verifikacioni PIN koji korisnik unosi
        /// </summary>
        public string Buffer { get; set; }

        /// <summary>
        /// Predstavlja ispis koji se prikazuje na ekranu od kada se pozove događaj do odobrenja pravog verifikacionog PIN-a
        /// </summary>
        public string Message
        {
            get
            {
                return this.message;
            }
        }       
    }
}
