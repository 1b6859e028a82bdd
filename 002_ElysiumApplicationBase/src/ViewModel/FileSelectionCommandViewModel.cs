/*
 * Exposes an open or save file-picker command over a path that is stored elsewhere and read and
 * written through supplied delegates, together with the chosen filter index. Executing the command
 * resets IsOk and shows the picker through UserInteraction. On confirmation, it stores the index
 * and the path and sets IsOk.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Elysium.ApplicationBase.ViewModel
{
  public sealed class FileSelectionCommandViewModel : ViewModelBase
  {
    public bool IsOk { get; set; }
    public string InitialDirectory { get; set; }

    // unusedOption: 007 passes one more argument, which this class does not use.
    public FileSelectionCommandViewModel(string displayName, UserInteraction userInteraction, Func<string> onGettingFilePath, Action<string, int> onSettingFilePath, bool forSave = false, bool unusedOption = false)
    {
      _onGettingFilePath = onGettingFilePath;
      _onSettingFilePath = onSettingFilePath;

      DisplayName = displayName;
      Command = new RelayCommand(_ =>
                                   {
                                     IsOk = false;
                                     if (forSave)
                                     {
                                       // SelectedExtensionIndex is zero-based while the dialog's
                                       // filter index is one-based, hence the +1 going in: 0 goes
                                       // in as 1, and choosing the second filter returns 1. The
                                       // index is set before the path so that the path setter
                                       // forwards the new index.
                                       userInteraction.SelectFileForSave(TargetFilePath, (path, index) => { SelectedExtensionIndex = index; TargetFilePath = path; IsOk = true; }, DisplayNameToExtensionList, SelectedExtensionIndex+1);
                                     }
                                     else
                                     {
                                       // IsOk becomes true only when the picker's callback runs,
                                       // so it stays false after a cancelled dialog.
                                       userInteraction.SelectFile(TargetFilePath, path => { TargetFilePath = path; IsOk = true; }, DisplayNameToExtensionList, InitialDirectory);
                                     }
                                   });
    }

    private readonly Func<string> _onGettingFilePath;
    private readonly Action<string, int> _onSettingFilePath;

    public string TargetFilePath
    {
      get { return _onGettingFilePath(); }
      set
      {
        // If the path is unchanged, the setter delegate is not called, so a new filter index alone
        // is not forwarded.
        if (_onGettingFilePath() != value)
        {
          _onSettingFilePath(value, SelectedExtensionIndex);
          OnPropertyChanged("TargetFilePath");
        }
      }
    }

    public int SelectedExtensionIndex { get; set; }

    public List<KeyValuePair<string, List<string>>> DisplayNameToExtensionList { get; set; }

    public ICommand Command { get; private set; }
  }
}
