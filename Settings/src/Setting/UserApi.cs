/*
 * Keeps binary data, such as cookies, as detail values of one setting. The only detail, Cookies,
 * maps to a REG_BINARY value named UserApiCookies. Get, set and delete each reject a blank detail
 * first, then match it without regard to case and throw ArgumentException for an unknown name.
 */
using System;

namespace Settings.Setting
{
    /// --------------------------------------------------------------------------------------------
    /// <summary>
    ///     Contains a setting for eg. connectiing cookies
    /// </summary>
    /// --------------------------------------------------------------------------------------------
    internal class UserApi : SpecificSettingBase
    {

        /// --------------------------------------------------------------------------------------------
        /// <inheritdoc />
        /// --------------------------------------------------------------------------------------------
        public override T GetValue<T>(string settingDetail)
        {
            // Null, empty or whitespace-only details are rejected before matching.
            if (string.IsNullOrWhiteSpace(settingDetail))
                throw new ArgumentException("The provided string is empty");

            switch (settingDetail.ToUpper())
            {
                case "COOKIES":
                    // A zero-length array is the fallback; Convert.ChangeType returns an array
                    // unchanged only when T is byte[], so any other T throws InvalidCastException
                    // here.
                    return GetRegistryValueSpecialization<T>((T)Convert.ChangeType(new byte[0], typeof(T)), "Cookies");
            }

            // Unknown details such as "Token" throw ArgumentException.
            ThrowArgumentException("Setting Detail: " + settingDetail + " does not exists");

            return (T)Convert.ChangeType(string.Empty, typeof(T));         
        }

        /// --------------------------------------------------------------------------------------------
        /// <inheritdoc />
        /// --------------------------------------------------------------------------------------------
        public override void SetValue<T>(T newValue, string settingDetail)
        {
            if (string.IsNullOrWhiteSpace(settingDetail))
                throw new ArgumentException("The provided string is empty");

            switch (settingDetail.ToUpper())
            {
                case "COOKIES":
                    // Only byte[] is accepted, which routes the write to the Binary branch of
                    // SetRegistryKeyValue.
                    ValidateIsOfType<T>(typeof(byte[]));
                    SetRegistryKeyValue(newValue, "Cookies");
                    break;
                default:
                    ThrowArgumentException("Setting Detail: " + settingDetail + " does not exists");
                    break;
            }
        }

        /// --------------------------------------------------------------------------------------------
        /// <inheritdoc />
        /// --------------------------------------------------------------------------------------------
        public override void DeleteValue(string settingDetail)
        {
            if (string.IsNullOrWhiteSpace(settingDetail))
                throw new ArgumentException("The provided string is empty");

            // Matches the same way as the read path: "cookies" and "COOKIES" both clear
            // UserApiCookies, and a missing value is skipped without raising.
            switch (settingDetail.ToUpper())
            {
                case "COOKIES":
                    DeleteRegistryKeyValue("Cookies");
                    break;
                default:
                    ThrowArgumentException("Setting Detail: " + settingDetail + " does not exists");
                    break;
            }
        }

    }
}
