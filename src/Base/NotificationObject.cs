using System.ComponentModel;

namespace SmartProtocol.Base {
  /// <summary>
  /// Base of the bound classes: raises PropertyChanged for the property name it is given.
  /// </summary>
  public abstract class NotificationObject : INotifyPropertyChanged {
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string iPropertyName) {
      PropertyChangedEventHandler handler = PropertyChanged;

      if (handler != null) {
        handler(this, new PropertyChangedEventArgs(iPropertyName));
      }
    }
  }
}
