namespace TalmeVo.Framework
{
    using System;

    /// <summary>
    /// Carries a changed property's name together with its value before and after the change.
    /// </summary>
    public class PropertyChangeEventArgs : EventArgs
    {
        string _propertyName;
        object _newValue;
        object _oldValue;

        /// <summary>
        /// Gets the name of the property that has been changed.
        /// </summary>
        public string PropertyName
        {
            get { return _propertyName; }
        }

        /// <summary>
        /// Gets the new value of the property that has been changed.
        /// </summary>
        public object NewValue
        {
            get { return _newValue; }
        }

        /// <summary>
        /// Gets the old value of the property that has been changed.
        /// </summary>
        public object OldValue
        {
            get { return _oldValue; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyChangeEventArgs"/> class.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        public PropertyChangeEventArgs(string propertyName, object oldValue, object newValue)
        {
            // The arguments are stored as given, in the same old-then-new order as the
            // constructor; no check is made that they differ.
            _propertyName = propertyName;
            _newValue = newValue;
            _oldValue = oldValue;
        }
    }
}
