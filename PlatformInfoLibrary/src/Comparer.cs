/*
 * Three equality comparers treat two HdrInfo, CpuInfo or VgaInfo records as equal only when their
 * name strings match and the first record's dateCreateTime is strictly earlier than the second's.
 * HdrInfo is matched on its strVgaName field.
 */
using Parameter;
using System.Collections.Generic;

namespace PlatformInfoLibrary
{
    class HdrInfoComparer : IEqualityComparer<HdrInfo>
    {
        public bool Equals(HdrInfo Hdr_A, HdrInfo Hdr_B)
        {
            return Hdr_A.strVgaName.Equals(Hdr_B.strVgaName) && Hdr_A.dateCreateTime < Hdr_B.dateCreateTime;
        }

        /// <summary>
        /// Every object hashes to 0, so hash-based callers such as Distinct put all items in one
        /// bucket and decide equality by Equals alone.
        /// </summary>
        public int GetHashCode(HdrInfo product)
        {
            return 0;
        }
    }

    class CpuInfoComparer : IEqualityComparer<CpuInfo>
    {
        public bool Equals(CpuInfo Cpu_A, CpuInfo Cpu_B)
        {
            return Cpu_A.strCpuName.Equals(Cpu_B.strCpuName) && Cpu_A.dateCreateTime < Cpu_B.dateCreateTime;
        }

        public int GetHashCode(CpuInfo product)
        {
            return 0;
        }
    }

    class VgaInfoComparer : IEqualityComparer<VgaInfo>
    {
        public bool Equals(VgaInfo Vga_A, VgaInfo Vga_B)
        {
            return Vga_A.strVgaName.Equals(Vga_B.strVgaName) && Vga_A.dateCreateTime < Vga_B.dateCreateTime;
        }

        public int GetHashCode(VgaInfo product)
        {
            return 0;
        }
    }
}
