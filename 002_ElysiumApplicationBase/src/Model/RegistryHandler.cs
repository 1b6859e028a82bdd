/*
 * Reads and writes string values under a per-product key tree in the Windows registry. Paths join
 * their non-null segments under a fixed root beneath SOFTWARE, and some reads also try a
 * Wow6432Node variant. Lookups try the current user, then the machine's product key, then a shared
 * "Common" key, and return the first string found. A write goes to one hive, and a machine write
 * also removes the current-user copy so that the lookup order cannot hide the new value.
 */
using System.Linq;
using Microsoft.Win32;

namespace Elysium.ApplicationBase.Model
{
  public class RegistryHandler
  {
    private readonly string _productName;

    /// <summary>
    /// RegistryHandler constructor
    /// </summary>
    /// <param name="productName">The name of product</param>
    public RegistryHandler(string productName)
    {
      _productName = productName;
    }

    /// <summary>
    /// Search value from the registry
    /// Search order is CurrentUser -> LocalMachine
    /// </summary>
    public string GetValueString(string valueKey, string subKey = null, string prefixKey = null)
    {
      // Only a non-null result stops the chain; a value stored as a non-string type reads as null
      // through the "as string" casts and is skipped.
      string value = GetCurrentUserValueString(valueKey, subKey);
      if (value == null)
      {
        value = GetLocalMachineProductValueString(valueKey, subKey, prefixKey);
      }

      return value ?? GetLocalMachineCommonValueString(valueKey, subKey);
    }

    public bool SetValue(string valueKey, string value, bool currentUser, string subKey = null)
    {
      // Writes take no prefix segment, so GetValueString finds a machine value written here only
      // when it is called without a prefix.
      string path = CreatePath(_productName, subKey);

      using RegistryKey regKey = currentUser
                             ? Registry.CurrentUser.CreateSubKey(path)
                             : Registry.LocalMachine.CreateSubKey(path);

      if (regKey == null)
      {
        return false;
      }

      // A null value deletes the entry; passing false means no exception is thrown when the entry
      // is already absent.
      if (value == null)
      {
        regKey.DeleteValue(valueKey, false);
      }
      else
      {
        regKey.SetValue(valueKey, value);
      }

      // Remove other side also
      if (!currentUser)
      {
        using RegistryKey otherSideKey = Registry.CurrentUser.CreateSubKey(path);
        if (otherSideKey == null)
        {
          return false;
        }

        // GetValueString reads the current user first, so a leftover current-user value would keep
        // shadowing the machine value just written.
        otherSideKey.DeleteValue(valueKey, false);
      }

      return true;
    }

    public RegistryKey OpenCurrentUserSubKey(string subKey, bool writable)
    {
      string path = CreatePath(_productName, subKey);
      // OpenSubKey returns null when the key is missing; otherwise the caller owns the returned
      // key and must dispose it.
      return Registry.CurrentUser.OpenSubKey(path, writable);
    }

    public RegistryKey OpenLocalMachineSubKey(string subKey, bool writable, string prefixKey = null)
    {
      string path = CreatePath(prefixKey, _productName, subKey);
      return Registry.LocalMachine.OpenSubKey(path, writable);
    }

    private string GetCurrentUserValueString(string valueKey, string subKey = null)
    {
      using var key = Registry.CurrentUser.OpenSubKey(CreatePath(_productName, subKey));
      if (key != null)
      {
        var value = key.GetValue(valueKey) as string;
        if (value != null)
        {
          return value;
        }
      }

      // The Wow6432Node path is tried whenever the first read gives no string, whether the key is
      // missing or only the value.
      using var wowKey = Registry.CurrentUser.OpenSubKey(CreateWow6432Path(_productName, subKey));
      return wowKey != null ? wowKey.GetValue(valueKey) as string : null;
    }

    public string GetLocalMachineProductValueString(string valueKey, string subKey = null, string prefixKey = null)
    {
      string productName = _productName;

      // For one fixed pair of prefix and product name, the lookup is redirected to a different
      // product name's key.
      if(prefixKey == "NgxInstallations" && _productName == "ASFALIS SmartLauncher")
      {
        productName = "ASFALIS DirectTranslator";
      }

      using var key = Registry.LocalMachine.OpenSubKey(CreatePath(prefixKey, productName, subKey));
      if (key != null)
      {
        return key.GetValue(valueKey) as string;
      }

      return null;
    }

    public string GetLocalMachineCommonValueString(string valueKey, string subKey = null)
    {
      // If this key exists, its result is returned even when it is null, so the Wow6432Node copy
      // is read only when the key itself is missing.
      using var key = Registry.LocalMachine.OpenSubKey(CreatePath("Common", subKey));
      if (key != null)
      {
        return key.GetValue(valueKey) as string;
      }

      using var wowKey = Registry.LocalMachine.OpenSubKey(CreateWow6432Path("Common", subKey));
      if (wowKey != null)
      {
        return wowKey.GetValue(valueKey) as string;
      }

      return null;
    }

    private static string CreatePath(params string[] paths)
    {
      var list = paths.ToList();
      // Null segments are dropped before joining, so ("Pre", null, "Sub") gives the fixed root
      // followed by Pre\Sub.
      list.RemoveAll(p => p == null);

      var subPath = string.Join(@"\", list.ToArray());
      return string.Format(@"SOFTWARE\Elysium\{0}", subPath);
    }

    private static string CreateWow6432Path(params string[] paths)
    {
      var list = paths.ToList();
      list.RemoveAll(p => p == null);

      var subPath = string.Join(@"\", list.ToArray());
      return string.Format(@"SOFTWARE\Wow6432Node\Elysium\{0}", subPath);
    }
  }
}
