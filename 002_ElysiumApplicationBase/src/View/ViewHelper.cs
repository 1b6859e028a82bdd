/*
 * Centers a WPF window over a WinForms form by making the form's handle the window's native owner.
 */
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Elysium.ApplicationBase.View
{
  public static class ViewHelper
  {
    public static void SetStartupPositionToCenterOwner(Window window, Form form)
    {
      if (window == null || form == null)
      {
        // If either argument is missing, the window is left unchanged.
        return;
      }

      var helper = new WindowInteropHelper(window);
      helper.Owner = form.Handle;
      // The startup location applies when the window is first shown, so this must run before the
      // window is shown.
      window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }
  }
}
