/*
 * Kinds of reference a DocumentReference can carry.
 */
namespace Albeno.Pos.Hosts
{
  internal enum DocumentReferenceType
  {
    UnCategorized,
    DefineConnectionString,
  }
}
