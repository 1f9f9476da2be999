using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System;

namespace IceShell.Apps {
  /// <summary>
  /// This is an abstract class to serve as a base for ViewModels
  /// it implements INotifyPropertyChanged 
  /// along with a couple helper methods to make setting a value and raising the PropertyChanged event easy.
  /// </summary>
  public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged {

    protected NotifyPropertyChangedBase() {
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling property's name when called from a setter without an
    /// argument.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string propertyName = "") {
      OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }

    protected virtual void OnPropertyChanged(PropertyChangedEventArgs e) {
      // Copying to a local keeps a handler removed between the check and the call from causing a
      // null invocation.
      var handler = PropertyChanged;
      if (handler != null) { handler(this, e); } 
    }

    /// <summary>
    /// Helper to raise the PropertyChanged event so the calling method's name doesn't have to be a string
    /// and so that it can easily include an if check
    /// This can also be used to raise multiple properties in the event that a single property changes other properties.
    /// Use infrequently so as not to increase the numnber of events thrown to have a performance impact.
    /// </summary>
    protected void RaiseAndSetIfChanged<TValue>(ref TValue currentValue, TValue newValue, [CallerMemberName] string propertyName = "") {
      // check if the current and new values are different and therefore need to have their properties changed.
      if (!EqualityComparer<TValue>.Default.Equals(currentValue, newValue)) {
        currentValue = newValue;
        OnPropertyChanged(propertyName);
      }
    }

    /// <summary>
    /// Helper to raise the PropertyChanged event so the calling method's name doesn't have to be a string
    /// and so that it can easily include an if check
    /// This can also be used to raise multiple properties in the event that a single property changes other properties.
    /// Use infrequently so as not to increase the numnber of events thrown to have a performance impact.
    /// </summary>
    protected void RaiseAndSetIfChanged<TValue>(ref TValue currentValue, TValue newValue, params string[] propertyNames) {
      // check if the current and new values are different and therefore need to have their properties changed.
      if (!EqualityComparer<TValue>.Default.Equals(currentValue, newValue)) {
        currentValue = newValue;
        foreach (var propertyName in propertyNames) {
          OnPropertyChanged(propertyName);
        }
      }
    }

  }

}
