namespace Utilities.Hardware
{
    /// <summary>
    /// Win32_LogicalDisk.Access, with WMI's numbers.
    /// </summary>
    public enum AccessType
    {
        Unknown = 0,
        Readable = 1,
        Writeable = 2,
        ReadWriteSupported = 3,
        WriteOnce = 4
    }
}
