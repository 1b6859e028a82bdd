/*
 * Checks whether a path exists among the resources compiled into an assembly's "<name>.g" resource
 * set, which WPF uses for its embedded pack resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Collections;
using System.Globalization;
using System.Resources;
using System.Threading;

namespace Elysium.ApplicationBase
{
  public class ResourceHelper
  {
    public static bool ResourceExists(string resourcePath)
    {
      return ResourceExists(Assembly.GetExecutingAssembly(), resourcePath);
    }

    public static bool ResourceExists(Assembly assembly, string resourcePath)
    {
      // The query is lowercased before comparing, so it matches only keys that are stored in
      // lowercase.
      return GetResourcePaths(assembly).Contains(resourcePath.ToLower());
    }

    public static IEnumerable<object> GetResourcePaths(Assembly assembly)
    {
      CultureInfo cul = Thread.CurrentThread.CurrentCulture;
      string baseName = assembly.GetName().Name + ".g";
      ResourceManager resMgr = new ResourceManager(baseName, assembly);
      // Because this is an iterator, nothing loads until enumeration starts, and the finally block
      // releases the resources once enumeration ends or is abandoned.
      try
      {
        ResourceSet resSet = resMgr.GetResourceSet(cul, true, true);
        foreach (DictionaryEntry resource in resSet)
          yield return resource.Key;
      }
      finally
      {
        resMgr.ReleaseAllResources();
      }
    }
  }
}
