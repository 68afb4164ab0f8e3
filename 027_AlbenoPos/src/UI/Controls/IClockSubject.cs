namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// A clock subject that registers observers and can be restarted or stopped.
    /// </summary>
    public interface IClockSubject
    {
        void RegisterObserver(IClockObserver observer);
        void ReStarted();
        void Stopped();
    }
}
