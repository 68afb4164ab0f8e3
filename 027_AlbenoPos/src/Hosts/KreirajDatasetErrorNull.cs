/*
 * Generator that ignores all its arguments and always returns a new empty DataSetErrorInfo with no
 * error set.
 */
namespace Albeno.Pos.Hosts
{
    internal class KreirajDatasetErrorNull : IKreirajDatasetErrorInfoPodaciGenerator
    {
        public DataSetErrorInfo KreirajDatasetErrorInfoPodaci(string StoredProcedure, object[,] vrednost, bool xPraznimDataSet, string imeBaze)
        {
            return new DataSetErrorInfo();
        }
    }
}
