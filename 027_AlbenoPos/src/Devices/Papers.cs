/*
 * Receipt is 1, Journal 2 and Both 3, where 3 equals 1 | 2, though the enum has no Flags
 * attribute.
 */
namespace Albeno.Pos.Devices {
    internal enum Papers {

        Both = 3,

        Journal = 2,

        Receipt = 1,
    }
}
