/*
 * Exposes a folder-picker command whose value is stored outside the view model and is read and
 * written through the supplied getter and setter delegates.
 */
using System;
using System.Windows.Input;

namespace Elysium.ApplicationBase.ViewModel
{
  public sealed class DirectorySelectionCommandViewModel : ViewModelBase
  {
    private readonly Func<string> _onGettingDirectory;
    private readonly Action<string> _onSettingDirectory;

    // unusedOption: 007 passes one more argument, which this class does not use.
    public DirectorySelectionCommandViewModel(string displayName, UserInteraction userInteraction, Func<string> onGettingDirectory, Action<string> onSettingDirectory, object unusedOption = null)
    {
      _onGettingDirectory = onGettingDirectory;
      _onSettingDirectory = onSettingDirectory;

      DisplayName = displayName;
      Command = new RelayCommand(_ =>
                                   {
                                     // The current value seeds the picker and the display name
                                     // serves as its message; the chosen path goes through the
                                     // TargetDirectory setter.
                                     userInteraction.SelectDirectory(TargetDirectory, path => TargetDirectory = path, displayName);
                                   });
    }

    public string TargetDirectory
    {
      get { return _onGettingDirectory(); }
      set
      {
        // The setter delegate and the change notification run only when the new value differs, by
        // ordinal string comparison, from what the getter returns.
        if (_onGettingDirectory() != value)
        {
          _onSettingDirectory(value);
          OnPropertyChanged("TargetDirectory");
        }
      }
    }

    public ICommand Command { get; private set; }
  }
}
