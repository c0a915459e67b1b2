using System.ComponentModel;

namespace GalreNor.App.Core
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for the property name that a setter passes.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
