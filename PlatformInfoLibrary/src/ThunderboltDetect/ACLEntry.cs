namespace PlatformInfoLibrary.ThunderboltDetect
{
    /// <summary>
    /// One entry of the service's list of approved devices.
    /// </summary>
    public class ACLEntry
    {
        public string UUID { get; set; }
        public string ComputerName { get; set; }
        public string VendorName { get; set; }
        public string ModelName { get; set; }
        public DeviceType DeviceType { get; set; }
    }
}
