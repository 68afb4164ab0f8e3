/*
 * Rescan outcomes: None is 0, and the other outcomes are numbered 6 to 8.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    enum FraudRescanType
    {
        None = 0,
        FullRescan = 6,
        PartialRescan = 7,
        SkipRescan = 8,
    }
}
