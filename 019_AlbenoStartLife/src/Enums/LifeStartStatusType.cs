/*
 * Status levels; Null is 0, so it is what an unset field of this type reads as.
 */
namespace Albeno.StartLife.Enums
{
    public enum LifeStartStatusType : int
    {
        Null,

        Ok,

        OkPartial,

        Warning,

        Repeat,

        Error
    }
}
