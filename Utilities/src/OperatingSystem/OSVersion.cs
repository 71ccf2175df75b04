namespace Utilities.OperatingSystem
{
    /// <summary>
    /// The versions of OSVersionInfo's table. UNKNOWN comes first, so it is default(OSVersion),
    /// what GetOSVersion answers for a version the table does not list.
    /// </summary>
    public enum OSVersion
    {
        UNKNOWN,
        NOT_SET,
        WIN31,
        WIN95,
        WIN98,
        WINME,
        NT351,
        NT40,
        WIN2000,
        WINXP,
        WIN2003,
        VISTA_WIN2008SERVER,
        WIN7_WIN2008SERVER_R2,
        WIN8_WIN2012SERVER,
        WIN81_WIN2012SERVER_R2,
        WIN10,
        WINCE
    }
}
