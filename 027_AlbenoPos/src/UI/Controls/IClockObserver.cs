using System;

namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// A clock observer that raises OnTick with DisplayClockEventArgs and is updated with a string
    /// buffer.
    /// </summary>
    public interface IClockObserver
    {
        event EventHandler<DisplayClockEventArgs> OnTick;
        void Update(string buffer);
    }
}
