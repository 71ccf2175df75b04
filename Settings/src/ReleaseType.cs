/*
 * Reports a release channel held only in memory, without touching the registry, either as the enum
 * value or as its name; writes are refused.
 */
using System;
using Resources.Types;

namespace Settings
{
    internal class ReleaseType : SpecificSettingBase
    {
        /// <summary>
        /// SettingProvider.AppReleaseType reads this field; since SetValue throws, this initializer
        /// decides what is reported.
        /// </summary>
        private ReleaseTypeEnum m_ReleaseType = ReleaseTypeEnum.Release;
        
        public override T GetValue<T>()
        {
            // The match is on the exact type, so asking for int or object falls through to the
            // NotSupportedException below.
            if (typeof(T).Equals(typeof(ReleaseTypeEnum)))
            {
                return (T)Convert.ChangeType(m_ReleaseType, typeof(T));
            }
            else if (typeof(T).Equals(typeof(string)))
            {
                string releaseType = default;

                // Only the three listed members map to a name, e.g. Beta gives "Beta"; any other
                // enum value throws NotSupportedException through ThrowNotSupportedException.
                switch (m_ReleaseType)
                {
                    case ReleaseTypeEnum.Release:
                    case ReleaseTypeEnum.Beta:
                    case ReleaseTypeEnum.Alpha:
                        releaseType = m_ReleaseType.ToString();
                        break;

                    default:
                        ThrowNotSupportedException();
                        break;
                }

                return (T)Convert.ChangeType(releaseType, typeof(T));
            }

            throw new NotSupportedException(string.Format("This setting does not support type: {0}", typeof(T)));
        }

        private void ThrowNotSupportedException()
        {
            throw new NotSupportedException(string.Format("This setting does not support ReleaseTypeEnum: {0}", m_ReleaseType));
        }

        /// --------------------------------------------------------------------------------------------
        /// <inheritdoc />
        /// --------------------------------------------------------------------------------------------
        public override void SetValue<T>(T newValue)
        {
            // Throws NotImplementedException whatever the argument.
            throw new NotImplementedException("This type can only be set hard coded");
        }
    }
}
