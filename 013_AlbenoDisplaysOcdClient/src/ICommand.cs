/*
 * A display action set up through named parameters, then run by Execute.
 */
namespace Albeno.Displays.Ocd.Client
{
	internal interface ICommand
	{
		void SetParameter(string name, object value);
		void Execute();
	}
}
