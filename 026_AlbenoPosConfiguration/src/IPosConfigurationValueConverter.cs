/*
 * Converts one typed setting to and from its stored string form.
 */
namespace Albeno.Pos.Configuration
{
    internal interface IPosConfigurationValueConverter<T>
    {
        T From(string value);

        string To(T value);
    }
}
