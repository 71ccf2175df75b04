/*
 * Holds the computer's model, manufacturer and Wi-Fi flag, set within this assembly.
 */
namespace Utilities.Hardware
{
    public class ExtendedSystemInfo
    {
        public string ModelName { get; internal set; }
        public string Manufacturer { get; internal set; }
        public bool Wifi { get; internal set; }
    }
}
