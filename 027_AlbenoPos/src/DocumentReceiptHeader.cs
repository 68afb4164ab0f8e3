using System;

namespace Albeno.Pos
{
    /// <summary>
    /// Clas used by explicitly called popup print forms
    /// </summary>
    class DocumentReceiptHeader
    {
        /// <summary>
        /// Plain data holder; the values are only stored here and this class checks none of them.
        /// </summary>
        internal long Pk_Id { get; set; }
        internal Guid Pk_Guid { get; set; }
        internal long BrojRacuna { get; set; }
        internal long Fk_PrijavaRada { get; set; }
        internal int Fk_Orgjed { get; set; }
        internal short BrojKase { get; set; }
        internal string IKOF { get; set; }
        internal string JIKR { get; set; }

    }

}
