/*
 * Identifies host configuration kinds; None is 0, the enum's default value.
 */
namespace Albeno.Pos.ProfitApp
{
    internal enum HostConfigurationType
    { 
        None = 0,
        ProfitApp = 1,
        LifeStart = 2, 
        DepozitIn = 3
    };
}
