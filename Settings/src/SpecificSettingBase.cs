/*
 * Shared base for every setting: each ISpecificSetting member throws NotImplementedException
 * unless a subclass overrides it. Protected helpers map a setting to registry values under
 * HKEY_CURRENT_USER. A setting's value name is its class name, optionally followed by a
 * specialization, all in one flat key; e.g. AlertOptOut plus CloseNotification gives
 * AlertOptOutCloseNotification. Subclasses usually check T with the Validate helpers, then call
 * the get, set or delete helper with a default value or a detail name.
 */
using System;
using Settings.Interfaces;
using log4net;
using System.Reflection;
using Microsoft.Win32;

namespace Settings
{
    /// -----------------------------------------------------------------
    /// <summary>
    ///     The class containing the specific Setting
    /// </summary>
    /// -----------------------------------------------------------------
    public abstract class SpecificSettingBase : ISpecificSetting
    {
        /// <summary>
        /// SubKey is relative to HKEY_CURRENT_USER, for OpenSubKey; RegistryKey is the full path
        /// form that the static Registry.GetValue and Registry.SetValue take.
        /// </summary>
        public const string SubKey = @"Software\Mimiq";
        public const string RegistryKey = @"HKEY_CURRENT_USER\" + SubKey;

        protected static readonly ILog m_Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// -----------------------------------------------------------------
        /// <inheritdoc />
        /// -----------------------------------------------------------------
        public string SettingName => GetType().Name;

        /// -----------------------------------------------------------------
        /// <inheritdoc />
        /// -----------------------------------------------------------------
        public virtual T GetValue<T>()
        {
            // Overrides decide which of the six members a setting supports; calling one that is
            // not overridden fails at run time, not at compile time.
            throw new NotImplementedException("This Setting does not support retrieval of a single value");
        }

        /// -----------------------------------------------------------------
        /// <inheritdoc />
        /// -----------------------------------------------------------------
        public virtual T GetValue<T>(string settingDetail)
        {
            throw new NotImplementedException("This Setting does not support retrieval of a multiple values");
        }

        /// -----------------------------------------------------------------
        /// <inheritdoc />
        /// -----------------------------------------------------------------
        public virtual void SetValue<T>(T newValue)
        {
            throw new NotImplementedException("This value cannot be set");
        }
        
        /// -----------------------------------------------------------------
        /// <inheritdoc />
        /// -----------------------------------------------------------------
        public virtual void SetValue<T>(T newValue, string settingDetail)
        {
            throw new NotImplementedException("This value cannot be set");
        }

        public virtual void DeleteValue()
        {
            throw new NotImplementedException("This value can not be deleted");
        }

        public virtual void DeleteValue(string settingDetail)
        {
            throw new NotImplementedException("This value can not be deleted");
        }

        /// <summary>
        /// Reads the bare value named after the class, with no specialization.
        /// </summary>
        protected T GetRegistryValue<T>(T defaultValue)
        {
            return GetRegistryValueSpecialization(defaultValue, string.Empty);
        }

        protected T GetRegistryValueSpecialization<T>(T defaultValue, string specialization)
        {
            try
            {
                // Registry.GetValue returns the default when the value is missing but null when
                // the key itself is missing; converting that null to a value type such as bool
                // throws InvalidCastException, which is caught, while for string T the null is
                // returned. A DWORD comes back as int, so a stored 1 converts to true.
                return (T)Convert.ChangeType(Registry.GetValue(RegistryKey, SettingName + specialization, defaultValue), typeof(T));
            }
            catch (InvalidCastException)
            {
                return defaultValue;
            }            
        }

        protected bool RegistryKeyExists()
        {
            return RegistryKeyExists(string.Empty);
        }

        protected bool RegistryKeyExists(string specialization)
        {
            // A null default makes a missing value and a missing key look the same: both report
            // false.
            return Registry.GetValue(RegistryKey, SettingName + specialization, null) != null;
        }

        protected void SetRegistryKeyValue<T>(T registryValue)
        {
            SetRegistryKeyValue(registryValue, string.Empty);
        }

        protected void SetRegistryKeyValue<T>(T registryValue, string specialization)
        {
            var settingName = SettingName + specialization;

            // Dispatch is on the static type T, not on the runtime value, so a bool passed as
            // object is refused.
            if (typeof(T).Equals(typeof(bool)) ||
                typeof(T).Equals(typeof(int)))
            {
                m_Logger.Debug(string.Format("Updating {0} to value {1}", settingName, registryValue));

                // bool and int are written as REG_DWORD; true becomes 1.
                Registry.SetValue(RegistryKey, settingName, registryValue, RegistryValueKind.DWord);
            }
            else if (typeof(T).Equals(typeof(string)))
            {
                m_Logger.Debug(string.Format("Updating {0} to value {1}", settingName, registryValue));

                Registry.SetValue(RegistryKey, settingName, registryValue, RegistryValueKind.String);
            }
            else if (typeof(T).Equals(typeof(byte[])))
            {
                m_Logger.Debug(string.Format("Updating {0} to value {1}", settingName, registryValue));

                Registry.SetValue(RegistryKey, settingName, registryValue, RegistryValueKind.Binary);
            }
            else
            {
                // Types other than bool, int, string and byte[] are refused before anything is
                // written.
                throw new NotSupportedException(string.Format("This setting does not support type: {0}", typeof(T)));
            }
        }

        protected void DeleteRegistryKeyValue()
        {
            // Checked first because RegistryKey.DeleteValue(name) throws when the value is absent.
            if (RegistryKeyExists())
            {
                // Opened writable; a null key means the subkey is gone, and then nothing is
                // deleted.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SubKey, true))
                {
                    if (key != null)
                    {
                        key.DeleteValue(SettingName);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes only SettingName + specialization, e.g. UserApiCookies, after the same existence
        /// check.
        /// </summary>
        protected virtual void DeleteRegistryKeyValue(string specialization)
        {
            var settingName = SettingName + specialization;

            if (RegistryKeyExists(specialization))
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SubKey, true))
                {
                    if (key != null)
                    {
                        key.DeleteValue(settingName);
                    }
                }
            }
        }

        /// <summary>
        /// Null is checked before the type, so a null string passed to a bool setting raises
        /// ArgumentNullException, not NotSupportedException.
        /// </summary>
        protected void ValidateIsBoolean<T>(T value)
        {
            ValidateNotNull(value);

            ValidateIsBoolean<T>();
        }

        protected void ValidateIsBoolean<T>()
        {
            if (!typeof(T).Equals(typeof(bool)))
            {
                throw new NotSupportedException("This setting does not support Boolean");
            }
        }

        protected void ValidateIsString<T>()
        {
            if (!typeof(T).Equals(typeof(string)))
            {
                throw new NotSupportedException("This setting does not support String");
            }
        }

        protected void ValidateIsString<T>(T value)
        {
            ValidateNotNull(value);

            ValidateIsString<T>();
        }


        /// <summary>
        /// Checks that T is string and that the detail text is not blank; the setting's value
        /// itself is not inspected.
        /// </summary>
        protected void ValidateIsStringAndNotNullOrEmpty<T>(string detail)
        {
            ValidateIsString<T>();

            if (string.IsNullOrWhiteSpace(detail))
            {
                throw new ArgumentException("The provided string is empty");
            }
        }

        protected void ThrowArgumentException(string message)
        {
            throw new ArgumentException(message);
        }

        /// <summary>
        /// For value types the comparison is never true, so only null references and empty Nullable
        /// values throw.
        /// </summary>
        protected void ValidateNotNull<T>(T value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("The provided type is null");
            }
        }

        protected void ValidateIsEnum<T>(T value)
        {
            if (!typeof(T).IsEnum)
            {
                throw new NotSupportedException("This setting does not support Enum");
            }
        }

        /// <summary>
        /// Exact type equality: a derived type fails, and so does object holding a matching value;
        /// e.g. T = object with type bool throws.
        /// </summary>
        protected void ValidateIsOfType<T>(Type type)
        {
            if (typeof(T) != type)
            {
                throw new NotSupportedException("This setting does not support Type '" + type.ToString() + "'");
            }
        }
    }
}
