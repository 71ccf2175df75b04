/*
 * Stores the state of a message box's 'Do not show this again' option as a detail value of one
 * setting. Each detail is a registry value named with the class name plus the detail, so the
 * single known detail is stored as AlertOptOutCloseNotification. Detail names are matched without
 * regard to case by upper-casing them; blank or unknown details throw ArgumentException.
 */
using System;

namespace Settings.Setting
{
    /// -----------------------------------------------------------------
    /// <summary>
    ///     Contains the setting regarding whether the message box has
    ///     had the 'Do not show this again' option checked
    /// </summary>
    /// -----------------------------------------------------------------
    internal class AlertOptOut : SpecificSettingBase
    {
        /// -----------------------------------------------------------------
        /// <inheritdoc />
        /// -----------------------------------------------------------------
        public override void DeleteValue()
        {
            // The parameterless delete clears the CloseNotification detail; nothing is removed
            // when the value does not exist.
            DeleteRegistryKeyValue("CloseNotification");
        }

        /// -----------------------------------------------------------------
        /// <inheritdoc />
        /// -----------------------------------------------------------------
        public override T GetValue<T>(string settingDetail)
        {
            if (string.IsNullOrWhiteSpace(settingDetail))
                throw new ArgumentException("The provided string is empty");

            switch (settingDetail.ToUpper())
            {
                case "CLOSENOTIFICATION":
                    // Reads default to false; that default is converted to T first, so T must
                    // accept a conversion from bool.
                    return GetRegistryValueSpecialization<T>((T)Convert.ChangeType(false, typeof(T)), "CloseNotification");
            }

            // Unmatched details end here with an ArgumentException that names the detail.
            ThrowArgumentException("Setting Detail: " + settingDetail + " does not exists");

            return (T)Convert.ChangeType(string.Empty, typeof(T));
        }

        /// -----------------------------------------------------------------
        /// <inheritdoc />
        /// -----------------------------------------------------------------
        public override void SetValue<T>(T newValue, string settingDetail)
        {
            if (string.IsNullOrWhiteSpace(settingDetail))
                throw new ArgumentException("The provided string is empty");

            switch (settingDetail.ToUpper())
            {
                case "CLOSENOTIFICATION":
                    // Writes must use T = bool exactly; e.g. SetValue(1, "CloseNotification")
                    // throws NotSupportedException.
                    ValidateIsOfType<T>(typeof(bool));
                    SetRegistryKeyValue(newValue, "CloseNotification");
                    break;
                default:
                    ThrowArgumentException("Setting Detail: " + settingDetail + " does not exists");
                    break;
            }
        }
    }
}
