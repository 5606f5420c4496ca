using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// BaseViewModel to be the parent of view models in the library.
    /// It provides property change notification support.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        ///<summary>
        ///The <see cref="PropertyChanged"/> event is raised whenever a value is changed in a property in the control. 
        ///This guarantees that changes will be reflected on the client.
        ///</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Triggers the on <see cref="PropertyChanged"/>
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        protected virtual void SignalPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The ?. reads the handler once, so a last subscriber leaving between check and call
            // causes no null reference. Without subscribers nothing happens; a null name tells WPF
            // every property changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
