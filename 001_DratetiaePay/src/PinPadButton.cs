/*
 * Pin-pad button codes; the listing is not in numeric order (Help is 5).
 */
namespace Dratetia.ePay
{
    public enum PinPadButton
    {
        OnScreenButton = 1, //  (in fact: 0,1,2,3=blue1-4, 0x20,0x21,0x22,0x23=red1-4)
        Ok = 4,
        Stop = 6,
        Corr = 10,
        Help = 5,
        Menu = 11,
        Blanco = 12
    }
}
