/*
 * Holds the single Comm connection object that the whole process shares.
 */
using PosEcrDll;

namespace PriteRio
{
    public class PosEcr
    {
        public static Comm commnication = new Comm();
    }
}
