/*
 * Event arguments that pass an INotificatorHelper to handlers; the helper is read-only after
 * construction.
 */
using System;

namespace ESIR_API
{
  public class FileWatcherEventArgs:EventArgs
  {
    private INotificatorHelper notifyHelper;
    public FileWatcherEventArgs(INotificatorHelper notifyHelper)
    {
      this.notifyHelper = notifyHelper;
    }

    public INotificatorHelper NotifyHelper
    {
      get { return notifyHelper;}
    }
  }
}
