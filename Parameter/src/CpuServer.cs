/*
 * Groups CpuInfo entries under a category name, starting from an empty list.
 */
namespace Parameter {
	public class CpuServer {
		public string category = "";
		public System.Collections.Generic.List<Parameter.CpuInfo> Data = new System.Collections.Generic.List<Parameter.CpuInfo>();
		public CpuServer() {
		}
	}
}
