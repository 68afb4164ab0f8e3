/*
 * Shows the card form through LpfrInfoInit only for a TmSrb fiscal device; any other device gets
 * OK without showing a form.
 */
namespace Albeno.Pos.UI.Forms
{
	using System.Windows.Forms;

    class LoginValidatorDialogResult
	{
		internal static DialogResult ShowCardForm(IWin32Window owner, int bottomPosition, Devices.IFiscal fiscal)
		{
			if (fiscal is Devices.TmSrb)
			{
				return LpfrInfoInit.ShowCardForm(owner, bottomPosition, fiscal);
			}
			else
			{
				return DialogResult.OK;
			}
		}
	}
}
