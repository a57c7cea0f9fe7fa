namespace PlatformInfoLibrary.ThunderboltDetect
{
    /// <summary>
    /// A controller whose ports (one bit per port in portMap) met a network protocol that is not
    /// supported.
    /// </summary>
    public class NotSupportedNetworkProtocol
    {
        public string ControllerId { get; set; }
        public uint portMap { get; set; }
    }
}
