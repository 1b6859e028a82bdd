/*
 * Random yes/no source that can only report true when an environment variable is exactly "1"; the
 * variable is read once, at construction.
 */
using System;

namespace Elysium.ApplicationBase.Model
{
  public class ChaosMonkey
  {
    private readonly bool _isEnabled;
    private readonly Random _random;

    public ChaosMonkey()
    {
      _random = new Random();
      _isEnabled = (Environment.GetEnvironmentVariable("ELY_CHAOS_MONKEY_ENABLED") == "1");
    }

    public bool IsEnabled
    {
      get { return _isEnabled; }
    }

    public bool Fired()
    {
      if (!IsEnabled)
      {
        return false;
      }
      
      // Next(10) yields 0 to 9, so the values 5 through 9 fire: five out of ten, or about half the
      // calls.
      return _random.Next(10) > 4;
    }
  }
}
