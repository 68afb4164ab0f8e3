/*
 * OnXReport returns Errors, with MessageInfo text alongside.
 */
namespace Albeno.Pos.Devices {
    internal interface ISessionOffReports {
        Errors OnXReport();
        string MessageInfo { get; }

    }
}
