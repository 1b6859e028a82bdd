/*
 * Forwards info and error messages with a caption to pluggable delegates; when the needed delegate
 * is unset, the call does nothing.
 */
using System;

namespace Elysium.ApplicationBase.Model
{
  public class Notifier
  {
    public Action<string, string> NotifyInfoAction { get; set; }
    public Action<string, string> NotifyErrorAction { get; set; }

    public void NotifyInfo(string message, string caption)
    {
      if(NotifyInfoAction != null)
      {
        NotifyInfoAction(message, caption);
      }
    }

    public void NotifyError(string message, string caption)
    {
      // Errors fall back to the info delegate when no error delegate is set, so one handler can
      // serve both.
      if (NotifyErrorAction != null)
      {
        NotifyErrorAction(message, caption);
        return;
      }

      if (NotifyInfoAction != null)
      {
        NotifyInfoAction(message, caption);
      }
    }
  }
}
