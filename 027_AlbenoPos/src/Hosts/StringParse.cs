namespace Albeno.Pos.Hosts
{
    using System;

    /// <summary>
    /// Holds the two values parsed from one config string.
    /// </summary>
    class StringParse
    {
        internal StringParse(string parametar1, string parametar2)
        {
            this.Parametar1 = parametar1;
            this.Parametar2 = parametar2;
        }

        internal String Parametar1
        {
            get;
            set;
        }

        internal String Parametar2
        {
            get;
            set;
        }
    }
}
