/*
 * Single front for confirmations, notifications, and file or folder pickers, with a headless mode
 * that skips all UI. In headless mode, confirmations return a supplied default, notifications are
 * dropped, and pickers pass ModificationTargetPath straight to the callback. Otherwise it shows
 * WinForms dialogs, or a substituted directory-selection delegate, and invokes the callback only
 * when the user confirms. Results come back through callbacks, except for the booleans returned by
 * Confirm and SelectDirectory.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Elysium.ApplicationBase.Model;
using System;

namespace Elysium.ApplicationBase
{
  public class UserInteraction
  {
    public class DirectorySelectionResult
    {
      public bool IsOk { get; set; }
      public string SelectedPath { get; set; }

      public DirectorySelectionResult()
      {
        // A result counts as cancelled unless its producer sets IsOk.
        IsOk = false;
      }
    }

    public bool HeadlessMode { get; set; }
    public bool CancelOnHeadlessMode { get; set; }
    public string ModificationTargetPath { get; set; }

    public bool Confirm(string text, string caption, Func<bool> func = null)
    {
      if (func == null)
      {
        // Without a supplied function, headless confirmation answers yes.
        func = () => true;
      }

      if (HeadlessMode)
      {
        return func();
      }

      return
        MessageBox.Show(text, caption, MessageBoxButtons.YesNo) ==
        DialogResult.Yes;
    }

    public Notifier Notifier { get; set; }

    public void NotifyInfo(string message, string caption)
    {
      // Headless mode drops the message before the Notifier is consulted; with no Notifier set,
      // nothing is shown either.
      if (HeadlessMode)
      {
        return;
      }

      if (Notifier != null)
      {
        Notifier.NotifyInfo(message, caption);
      }
    }

    public void NotifyError(string message, string caption)
    {
      // The same applies to errors, which the Notifier may route to its info handler.
      if (HeadlessMode)
      {
        return;
      }

      if (Notifier != null)
      {
        Notifier.NotifyError(message, caption);
      }
    }

    public Func<string, string, DirectorySelectionResult> DirectorySelectionFunc { get; set; }

    public bool SelectDirectory(string currentSelection, Action<string> action, string message)
    {
      // Headless directory selection ignores CancelOnHeadlessMode and always reports success.
      if (HeadlessMode)
      {
        action(ModificationTargetPath);
        return true;
      }

      // A supplied DirectorySelectionFunc replaces the folder dialog; a null result or an IsOk of
      // false counts as cancelled.
      if (DirectorySelectionFunc == null)
      {
        var browserDialog = new FolderBrowserDialog { SelectedPath = currentSelection, Description = message };
        if (browserDialog.ShowDialog() == DialogResult.OK)
        {
          action(browserDialog.SelectedPath);
          return true;
        }
      }
      else
      {
        var result = DirectorySelectionFunc(currentSelection, message);
        if (result != null && result.IsOk)
        {
          action(result.SelectedPath);
          return true;
        }
      }
      return false;
    }

    public void SelectFile(string currentSelection, Action<string> action, List<KeyValuePair<string, List<string>>> displayNameToExtensionList, string initialDirectory)
    {
      if (HeadlessMode)
      {
        // Unlike SelectDirectory, file selection honours CancelOnHeadlessMode by skipping the
        // callback.
        if (!CancelOnHeadlessMode)
        {
          action(ModificationTargetPath);
        }
        return;
      }

      var dialog = new OpenFileDialog();

      if (displayNameToExtensionList != null)
      {
        var result = new List<string>();
        // Each pair adds its description and its extensions joined by semicolons, so ("Text",
        // [".txt", ".log"]) becomes "Text|*.txt;*.log"; only "*" is prepended, so each extension
        // is expected to start with its dot.
        displayNameToExtensionList.
          ForEach(
          delegate(KeyValuePair<string, List<string>> keyValue)
          {
            result.Add(keyValue.Key);
            result.Add(string.Join(";", keyValue.Value.ConvertAll(delegate(string extension) { return "*" + extension; }).ToArray()));
          });
        dialog.Filter = string.Join("|", result.ToArray());
      }

      if (!string.IsNullOrEmpty(currentSelection))
      {
        // An existing directory becomes the starting folder with an empty file name; any other
        // path is split into a folder and a file name.
        if (Directory.Exists(currentSelection))
        {
          dialog.InitialDirectory = currentSelection;
          dialog.FileName = "";
        }
        else
        {
          string initialDir = Path.GetDirectoryName(currentSelection);
          if (initialDir != null)
          {
            dialog.InitialDirectory = initialDir;
          }
          dialog.FileName = Path.GetFileName(currentSelection);
        }
      }
      else if (!string.IsNullOrEmpty(initialDirectory))
      {
        // initialDirectory is used only when currentSelection is empty.
        dialog.InitialDirectory = initialDirectory;
      }

      if (dialog.ShowDialog() == DialogResult.OK)
      {
        action(dialog.FileName);
      }
    }

    public void SelectFileForSave(string currentSelection, Action<string, int> action, List<KeyValuePair<string, List<string>>> displayNameToExtensionList, int filterIndex)
    {
      if (HeadlessMode)
      {
        if (!CancelOnHeadlessMode)
        {
          action(ModificationTargetPath, 0);
        }
        return;
      }

      var dialog = new SaveFileDialog { FileName = currentSelection };
      if (displayNameToExtensionList != null)
      {
        var result = new List<string>();
        displayNameToExtensionList.
          ForEach(
          delegate(KeyValuePair<string, List<string>> keyValue)
          {
            result.Add(keyValue.Key);
            result.Add(string.Join(";", keyValue.Value.ConvertAll(delegate(string extension)
                                                               {
                                                                 // A trailing "*" is removed before "*" is prepended,
                                                                 // so ".doc*" becomes "*.doc".
                                                                 if (extension.EndsWith("*"))
                                                                 {
                                                                     extension = extension.TrimEnd('*');
                                                                 }
                                                                 return "*" + extension;
                                                               }).ToArray()));
          });
        dialog.Filter = string.Join("|", result.ToArray());
        // FilterIndex is one-based in the dialog, and it is set only when a filter list is given.
        dialog.FilterIndex = filterIndex;
      }

      if (dialog.ShowDialog() == DialogResult.OK)
      {
        // The callback receives a zero-based filter index, so picking the first filter reports 0,
        // the same value that headless mode passes.
        action(dialog.FileName, dialog.FilterIndex-1);
      }
    }
  }
}
