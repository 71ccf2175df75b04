// Stand-in for the licence service. It always refuses: no Pro licence and an expired demo,
// whatever a setting, a date or a caller says; nothing can set it.
namespace LimeLM.Types
{
    public enum LicenseState
    {
        Demo,
        Demo_Expired
    }
}

namespace LimeLM
{
    using LimeLM.Types;

    public class LimeLMProvider
    {
        public static LimeLMProvider Instance { get; } = new LimeLMProvider();

        private LimeLMProvider()
        {
        }

        public LicenseInformation LicenseInformation { get; } = new LicenseInformation();
    }

    public class LicenseInformation
    {
        internal LicenseInformation()
        {
        }

        public bool Pro => false;

        public LicenseState LicenseState => LicenseState.Demo_Expired;
    }
}
