/*
 * Holds the result of one employee card lookup. The constructor seeds zeros, empty strings, VALID
 * false and a null ERROR; the validators then pass the object on to be filled in.
 */
namespace Albeno.Pos.UI.Forms
{
    ////Radnici sa karticama
    internal class InternalCard
    {
        internal InternalCard()
        {
            ID = 0;
            PTR = 0;
            CARDTAG_ID = string.Empty;
            CODE_ID = string.Empty;
            DATA_INFO = string.Empty;
            VALID = false;
            ERROR = null;
        }

        public int ID { get; set; }

        public int PTR { get; set; } 

        public string CARDTAG_ID { get; set; }

        public string CODE_ID { get; set; }

        public string DATA_INFO { get; set; }

        public bool VALID { get; set; }

        public Errors ERROR { get; set; }
    }
}
