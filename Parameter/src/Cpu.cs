/*
 * Holds a list of CpuInfo entries together with a creation stamp and a version string.
 */
namespace Parameter {
	public class Cpu {
		public System.Collections.Generic.IList<Parameter.CpuInfo> CpuList; // 리스트
		public string strCreateDate = "";
		public string strVersion = "";
		public Cpu() {
			CpuList = new System.Collections.Generic.List<Parameter.CpuInfo>();
			// This writes the tick count as digits, not the formatted local date that the
			// versioned constructor writes.
			strCreateDate = System.DateTime.Now.Ticks.ToString();
			strVersion = "0.0.0.0";
		}
		public Cpu(string _strVersion) {
			CpuList = new System.Collections.Generic.List<Parameter.CpuInfo>();
			strCreateDate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			strVersion = _strVersion;
		}
	}
}
