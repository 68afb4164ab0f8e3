/*
 * Parameterless validation whose outcome is an Errors value.
 */
namespace Albeno.Pos.Devices {
    internal interface IOldSessionCheck{
        Errors Validate();
    }
}
