/*
 * Groups VgaInfo entries under a category name, starting from an empty list.
 */
namespace Parameter {
	public class VgaServer {
		public string category = "";
		public System.Collections.Generic.List<Parameter.VgaInfo> Data = new System.Collections.Generic.List<Parameter.VgaInfo>();
		public VgaServer() {
		}
	}
}
