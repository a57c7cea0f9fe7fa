/*
 * Holds a list of HdrInfo entries together with a creation stamp and a version string.
 */
namespace Parameter {
	public class Hdr {
		public System.Collections.Generic.IList<Parameter.HdrInfo> HdrList; // 리스트
		public string strCreateDate = "";
		public string strVersion = "";
		public Hdr() {
			HdrList = new System.Collections.Generic.List<Parameter.HdrInfo>();
			// This writes the tick count as digits, not the formatted local date that the
			// versioned constructor writes.
			strCreateDate = System.DateTime.Now.Ticks.ToString();
			strVersion = "0.0.0.0";
		}
		public Hdr(string _strVersion) {
			HdrList = new System.Collections.Generic.List<Parameter.HdrInfo>();
			strCreateDate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			strVersion = _strVersion;
		}
	}
}
