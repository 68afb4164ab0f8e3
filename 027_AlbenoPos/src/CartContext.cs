using System;
using Albeno.Pos.SCO;
using System.Windows.Forms;

namespace Albeno.Pos
{
    /// <summary>
    ///  Drzi sve informacije razmene podataka izmedu dva ili vise ekrana. U genericki kontekst spadaju sve one
    /// informacije  koje svaki ekran mora da ima na linku da bi mogao da ponudi delegaciju svom child ekranu
    /// </summary>
    internal class CartContext
    {
        private SourceDocumentInfo _source;

        /// <summary>
        /// Informacije o dokumentu preko koga se ucitava storno dokument u din shemi
        /// </summary>
        public SourceDocumentInfo Source
        {
            get
            {
                return _source;
            }
        }
        /// <summary>
        /// Linkuje storno dokument sa stanjem dokumenta u DIN shemi
        /// </summary>
        /// <param name="result"></param>
        public void SetSource(Search.ResultCollection result)
        {
            SetSource(result, true);
        }

        /// <summary>
        /// Linkuje storno dokument sa stanjem dokumenta u DIN shemi
        /// </summary>
        /// <param name="result"></param>
        public void SetSource(Search.ResultCollection result,bool link)
        {
            // With link false, or no results, the previous source is kept unchanged.
            if (link && result.Count > 0)
            {
                // Only the first search result is used. Tags[0] is the id and Tags[1] the date;
                // with no tags the date is now and the id is 0.
                _source = new SourceDocumentInfo(){
                    DocumentNumber = Converter.Convert2Long(result[0].Tag),              
                    DocumentDate = result[0].Tags!=null ? Converter.Convert2Datum(result[0].Tags[1]) : DateTime.Now, 
                    DocumentCodeType = result[0].Name,
                    DocumentId = result[0].Tags!=null ? Converter.Convert2Long(result[0].Tags[0]) : 0};
            }            
        }
        
        /// <summary>
        /// Resetuje link sa dokumentom u DIN shemi
        /// </summary>
        public void ResetSources()
        {
            _source = null;
        }
    }
}
