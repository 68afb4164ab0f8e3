/*
 * Takes StoredProcedure, a two-dimensional vrednost array, xPraznimDataSet and imeBaze, and
 * returns a DataSetErrorInfo.
 */
namespace Albeno.Pos.Hosts
{
    interface IKreirajDatasetErrorInfoPodaciGenerator
    {
        DataSetErrorInfo KreirajDatasetErrorInfoPodaci(string StoredProcedure, object[,] vrednost, bool xPraznimDataSet, string imeBaze);
    }
}
