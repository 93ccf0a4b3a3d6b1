using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GALMEZA.MVVM
{
    /// <summary>
    /// Base of objects that notify their property changes.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets <paramref name="storage"/> and raises <see cref="PropertyChanged"/> when the value changes.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
