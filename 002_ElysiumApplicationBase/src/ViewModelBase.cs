using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Elysium.ApplicationBase
{
  /// <summary>
  /// Base for view models; OnDispose runs only from an explicit Dispose call, never from the
  /// finalizer.
  /// </summary>
  public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
  {
    protected ViewModelBase() {}

    // ReSharper disable MemberCanBeProtected.Global
    public virtual string DisplayName { get; protected set; }
    // ReSharper restore MemberCanBeProtected.Global

    // When used with databinding a  “name” can be passed in that corresponds to a property on the object. If the “name” is not a valid property, 
    // and you have specified  ThrowOnInvalidPropertyName,  an exception will be thrown that must be handled by the caller. 

    // Warns the developer if this object does not have a given property
    [Conditional("DEBUG")]
    [DebuggerStepThrough]
    public void VerifyPropertyName(string propertyName)
    {
      // Verify that the property name matches a real,   
      // public, instance property on this object. 
      if (TypeDescriptor.GetProperties(this)[propertyName] == null)
      {
        string msg = "Invalid property name: " + propertyName;

        // ThrowOnInvalidPropertyName has a private setter, so this throws only when a subclass
        // overrides it to return true.
        if (ThrowOnInvalidPropertyName)
            throw new Exception(msg);
      }
    }

    // will Assert/throw an exception for an incorrect name  regardless of  the debug compiler directive,  
    // with the  ThrowOnInvalidPropertyName property.  
    protected virtual bool ThrowOnInvalidPropertyName { get; private set; }


    #region INotifyPropertyChanged Members

    // will fire whenever a property value is mutated. 
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
      // Copying the delegate means a subscriber detaching between the null check and the call
      // cannot cause a null dereference.
      var handler = PropertyChanged;

      if (handler != null)
      {
        var e = new PropertyChangedEventArgs(propertyName);
        handler(this, e);
      }
    }
    #endregion INotifyPropertyChanged Members

    public void Dispose()
    {
      Dispose(true);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        OnDispose();
      }
    }

    protected virtual void OnDispose()
    {
    }

    /// <summary>
    /// Useful for ensuring that ViewModel objects are properly garbage collected.
    /// </summary>
    ~ViewModelBase()
    {
      // Passes false, so OnDispose is skipped during finalization.
      Dispose(false);
    }
  }
}
