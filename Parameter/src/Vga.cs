/*
 * Holds a list of VgaInfo entries together with a creation stamp and a version string.
 */
namespace Parameter {
	public class Vga {
		public System.Collections.Generic.IList<Parameter.VgaInfo> VgaList; // 리스트
		public string strCreateDate = "";
		public string strVersion = "";
		public Vga() {
			VgaList = new System.Collections.Generic.List<Parameter.VgaInfo>();
			// This writes the tick count as digits, not the formatted local date that the
			// versioned constructor writes.
			strCreateDate = System.DateTime.Now.Ticks.ToString();
			strVersion = "0.0.0.0";
		}
		public Vga(string _strVersion) {
			VgaList = new System.Collections.Generic.List<Parameter.VgaInfo>();
			strCreateDate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			strVersion = _strVersion;
		}
	}
}
