namespace PlatformInfoLibrary.ThunderboltDetect
{
    /// <summary>
    /// The service's security settings of one controller. The networking values (P2P) are kept
    /// on the first entry only.
    /// </summary>
    public class Settings
    {
        public bool CertifiedOnly { get; set; }
        public bool OverrideFirstDepth { get; set; }
        public string ControllerId { get; set; }
        public bool P2PAutoApprove { get; set; }
        public bool P2PAddsIcon { get; set; }
    }
}
