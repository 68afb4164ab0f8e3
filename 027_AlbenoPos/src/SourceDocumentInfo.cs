using System;

namespace Albeno.Pos
{
    /// <summary>
    /// Informacije o dokumentu preko koga se ucitava storno dokument u din shemi
    /// </summary>
    internal class SourceDocumentInfo
    {
        /// <summary>
        /// Id dokumenta
        /// </summary>
        public Int64 DocumentId
        {
            get;set;
        }

        /// <summary>
        /// Broj dokumenta preko koga se ucitava storno dokument u din shemi
        /// </summary>
        public Int64 DocumentNumber {
            get;set;
        }

        public DateTime DocumentDate
        {
            get;set;
        }

        public string DocumentCodeType
        {
            get;set;
        }
    }
}
