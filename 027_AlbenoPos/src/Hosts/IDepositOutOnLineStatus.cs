/*
 * Single check returning whether an initial deposit withdrawal is allowed.
 */
namespace Albeno.Pos.Hosts;

    internal interface IDepositOutOnLineStatus {
        bool AllowInitialDepositWithDraw();
    }
