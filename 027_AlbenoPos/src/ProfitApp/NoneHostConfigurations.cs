/*
 * Null-object host configuration that reports type None and returns a new, unfilled
 * HostConfiguration on every call.
 */
namespace Albeno.Pos.ProfitApp {
	using Albeno.Pos.Hosts;

	internal class NoneHostConfigurations : IHostConfigurations {
		public HostConfiguration GetHostConfiguration() {
			return new HostConfiguration();
		}

		public HostConfigurationType GetHostConfigurationType {
			get { return HostConfigurationType.None; }
		}
	}
}
