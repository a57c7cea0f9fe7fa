/*
 * A plain data holder of public fields with no methods, so other code sets and reads them
 * directly.
 */
namespace Controll
{
   public class DetectFeedBackInfo
    {
        /// <summary>
        /// This field has no initializer, so it starts at 0.
        /// </summary>
        public double MemorySize;
        /// <summary>
        /// The string fields start empty rather than null.
        /// </summary>
        public string OsInfo = "";
        public string OsVersion = "";
        public string CpuName = "";
        public string OsMotherBoardName = "";
        public string PcType = "";
        public string IsPciePayloadSizePass = "";
        /// <summary>
        /// These integer fields start at -1, so an unset field can be told apart from a real zero.
        /// </summary>
        public int MemoryCopy4K60 = -1;
        public int MemoryCopy4K30 = -1;
        public int MemoryCopy1080P60 = -1;
        public int MemoryCopy1080P30 = -1;
        public int PciSlotCount = -1;
        public int Pcie4To16SlotCount = -1;
        public string VgaList = "";
        public string Usb3List = "";
        public string DeviceNameList = "";
    }
}
