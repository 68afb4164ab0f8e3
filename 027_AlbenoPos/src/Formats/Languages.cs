/*
 * Language identifiers with non-contiguous codes; default(Languages) is 0, which names no member.
 */
namespace Albeno.Pos.Formats;

    internal enum Languages  {                          // Internal use only
        English = 1,
        Serbian = 4,
        Macedonian = 11,
    }
