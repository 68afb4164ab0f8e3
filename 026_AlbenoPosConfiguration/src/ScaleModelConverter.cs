/*
 * Ignores its input: every text reads as DigiDs980 and every model writes as "digi980".
 */
namespace Albeno.Pos.Configuration
{
	class ScaleModelConverter : IPosConfigurationValueConverter<ScaleModelType>
	{
		public ScaleModelType From(string value)
		{
			return ScaleModelType.DigiDs980;
		}

		public string To(ScaleModelType value)
		{
			return "digi980";
		}
	}
}
