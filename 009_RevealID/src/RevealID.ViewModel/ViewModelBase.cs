using System;
using System.ComponentModel;
using System.Diagnostics;

namespace RevealID.ViewModel
{
    /// <summary>
    /// Base implementation of the INotifyPropertyChanged interface,
    /// used as a common base for derived ViewModel classes involved
    /// in data binding scenarios.
    /// </summary>
    abstract class ViewModelBase : INotifyPropertyChanged
    {
        #region Constructor

        /// <summary>
        /// Protected constructor to restrict usage to derived classes.
        /// </summary>
        protected ViewModelBase()
        {
            // Intentionally left blank
        }

        #endregion // Constructor

        #region Debugging

        /// <summary>
        /// Verifies if a property with a given name exists.
        /// This is useful to avoid run-time data binding errors
        /// caused by incorrectly spelled property names.
        /// </summary>
        /// <param name="propertyName">Name of the property to look for.</param>
        [Conditional("DEBUG"), DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Calls are removed from non-DEBUG builds. An unknown name throws only when
            // ThrowOnInvalidPropertyName is true and is otherwise ignored. That property defaults
            // to false, and its private setter means only an override can turn throwing on.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;

                if (this.ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }

        /// <summary>
        /// Returns whether an exception is thrown when invalid property name is passed.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        #endregion // Debugging

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raising with no subscribers does nothing. The name is not passed through
        /// VerifyPropertyName here.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion // INotifyPropertyChanged Members
    }
}
