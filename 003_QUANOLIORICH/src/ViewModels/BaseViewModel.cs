using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using QUANOLIO_RICH.classes.Providers;

namespace QUANOLIO_RICH.ViewModels
{
    /// <summary>
    /// a ViewModel base implementation with property change notification
    /// </summary>
    public class BaseViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Provider container kept for derived view models.
        /// </summary>
        protected readonly classes.Providers.IDependencyContainerRich Dependencies;

        protected BaseViewModel(QUANOLIO_RICH.classes.Providers.IDependencyContainerRich dependencies)
        {
            Dependencies = dependencies;
        }

        /// <summary>
        /// Sets the property and always notifies listeners.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="backingStore">Reference to a property with both getter and setter.</param>
        /// <param name="value">Desired value for the property.</param>
        /// <param name="propertyName">Name of the property used to notify listeners.  This
        /// value is optional and can be provided automatically when invoked from compilers that
        /// support CallerMemberName.</param>
        /// <param name="onChanged">Action that is called after the property value has been changed.</param>
        /// <returns>Always true.</returns>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "",
            Action onChanged = null)
        {
            // There is no equality check, so equal values still raise PropertyChanged. onChanged
            // runs after the assignment but before listeners are notified.
            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        protected bool AddRangeToObservableCollection<T>(ObservableCollection<T> collection, IEnumerable<T> items)
        {
            // Items are added one by one, so listeners get one CollectionChanged per item.
            foreach (var item in items)
                collection.Add(item);

            return true;
        }

        protected bool RemoveRangeFromObservableCollection<T>(ObservableCollection<T> collection, IEnumerable<T> items)
        {
            // ToList takes a snapshot, so items may be the collection itself or a query over it
            // without breaking enumeration. Items not present are ignored, and for duplicates only
            // the first match per item is removed.
            foreach (var item in items.ToList())
            {
                collection.Remove(item);
            }
            return true;
        }


        #region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the property changed event if needed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void OnPropertyChanged([CallerMemberName]string propertyName = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion
    }
}
