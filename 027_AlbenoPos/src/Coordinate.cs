using System;

namespace Albeno.Pos
{
    /// <summary>
    /// Predstavlja koordinate u dvodimenzionalnom prostoru.
    /// </summary>
    internal class Coordinate
    {
        /// <summary>
        /// Inicijalizuje novi objekat klase <c>Coordinate</c>.
        /// </summary>
        /// <param name="x">Vrednost <c>x</c> koordinate.</param>
        /// <param name="y">Vrednost <c>y</c> koordinate.</param>
        public Coordinate(Int32 x, Int32 y)
        {
            // Coordinate is a mutable reference type, so instances that share a reference see each
            // other's changes.
            this.x = x;
            this.y = y;
        }

        private Int32 x;
        /// <summary>
        /// Dobija ili postavlja vrednost <c>x</c> koordinate.
        /// </summary>
        public Int32 X
        {
            get
            {
                return this.x;
            }
            set
            {
                this.x = value;
            }
        }

        private Int32 y;
        /// <summary>
        /// Dobija ili postavlja vrednost <c>y</c> koordinate.
        /// </summary>
        public Int32 Y
        {
            get
            {
                return this.y;
            }
            set
            {
                this.y = value;
            }
        }

        /// <summary>
        /// Kreira novi objekat klase <c>Coordinate</c> sa prosleđenim vrednostima <c>x</c> i <c>y</c> koordinate.
        /// </summary>
        /// <returns>Novi objekat klase <c>Coordinate</c>.</returns>
        public Coordinate Copy()
        {
            // Returns an independent instance, so changing the copy leaves the original unchanged.
            return new Coordinate(this.X, this.Y);
        }

        /// <summary>
        /// Obezbeđuje tekstualnu reprezentaciju trekutnog objekta.
        /// </summary>
        /// <returns>Tekstualna reprezentacija trenutnog objekta.</returns>
        public override String ToString()
        {
            // Doubled braces print literal braces, so X 3 and Y 4 give "Coordinate {X = 3, Y =
            // 4}".
            return String.Format("Coordinate {{X = {0}, Y = {1}}}", this.X, this.Y);
        }

        /// <summary>
        /// Određuje da li su dva <c>Coordinate</c> objekta jednaka.
        /// </summary>
        /// <param name="first">Prvi objekat <c>Coordinate</c>.</param>
        /// <param name="second">Drugi objekat <c>Coordinate</c>.</param>
        /// <returns>Vraća <c>true</c> ako su dva objekta jednaka, inače vraća <c>false</c>.</returns>
        public static Boolean operator ==(Coordinate first, Coordinate second)
        {
            // Compares by value. Equals and GetHashCode are not overridden, so Equals and hashed
            // collections still use reference identity.
            if (Object.ReferenceEquals(first, second))
                return true;
            if (Object.ReferenceEquals(first, null) || Object.ReferenceEquals(second, null))
                return false;
            return first.X == second.X && first.Y == second.Y;
        }

        /// <summary>
        /// Određuje da li su dva <c>Coordinate</c> objekta različita.
        /// </summary>
        /// <param name="first">Prvi objekat <c>Coordinate</c>.</param>
        /// <param name="second">Drugi objekat <c>Coordinate</c>.</param>
        /// <returns>Vraća <c>true</c> ako su dva objekta različita, inače vraća <c>false</c>.</returns>
        public static Boolean operator !=(Coordinate first, Coordinate second)
        {
            // Defined through == so that the two operators always agree.
            return !(first == second);
        }
    }
}
