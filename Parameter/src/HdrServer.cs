/*
 * Groups HdrInfo entries under a category name, starting from an empty list.
 */
namespace Parameter {
	public class HdrServer {
		public string category = "";
		public System.Collections.Generic.List<Parameter.HdrInfo> Data = new System.Collections.Generic.List<Parameter.HdrInfo>();
		public HdrServer() {
		}
	}
}
