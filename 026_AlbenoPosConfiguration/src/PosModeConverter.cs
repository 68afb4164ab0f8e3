/*
 * Maps the PosMode attribute: only the exact lowercase text "true" reads as TouchScreen, while
 * "True", "1", empty or anything else reads as Keyboard. Writing gives "true" or "false".
 */
namespace Albeno.Pos.Configuration
{
	class PosModeConverter : IPosConfigurationValueConverter<PosModeType>
    {
        public PosModeType From(string value)
        {
            if (value == "true")
                return PosModeType.TouchScreen;
            else
                return PosModeType.Keyboard;
        }

        public string To(PosModeType value)
        {
            if (value == PosModeType.TouchScreen)
                return "true";
            else
                return "false";
        }
    }
}
