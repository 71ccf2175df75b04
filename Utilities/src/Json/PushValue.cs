/*
 * Sets a value for the span of a using block: the constructor saves the current value and applies
 * the new one, and Dispose writes the saved value back.
 */
using System;

namespace Utilities.Json
{
    public struct PushValue<T> : IDisposable
    {
        Action<T> setValue;
        T oldValue;

        public PushValue(T value, Func<T> getValue, Action<T> setValue)
        {
            if (getValue == null || setValue == null)
                throw new ArgumentNullException();

            this.setValue = setValue;

            oldValue = getValue();
            setValue(value);
        }

        #region IDisposable 

        public void Dispose()
        {
            // A default-constructed struct has no setter, so its Dispose does nothing.
            if (setValue != null)
                setValue(oldValue);
        }

        #endregion IDisposable 
    }
}
