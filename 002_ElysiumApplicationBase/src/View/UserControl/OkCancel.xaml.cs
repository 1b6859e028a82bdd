/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace Elysium.ApplicationBase.View.UserControl
{
  public partial class OkCancel : System.Windows.Controls.UserControl
  {
    public OkCancel()
    {
      InitializeComponent();
    }
  }
}
