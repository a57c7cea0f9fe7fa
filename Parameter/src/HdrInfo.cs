/*
 * Describes one HDR entry with scores, names and a description, and keeps the creation time as
 * text and as a parsed DateTime.
 */
namespace Parameter {
	/* 부하검토 Hdr정보 리스트 */
	public class HdrInfo : System.ICloneable {
		public int nHdr; // Hdr 성능 점수
		public int nFullPass;
		public string strVgaName = "";
		public string strCreateTime {
			get {
				return m_strCreateTime;
			}
			set {
				m_strCreateTime = value;
				try {
					// If the text does not match this format, dateCreateTime stays unchanged
					// because the failure is swallowed.
					dateCreateTime = System.DateTime.ParseExact(m_strCreateTime, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
				} catch {
				}
			}
		}
		public System.DateTime dateCreateTime {
			get;
			private set;
		}
		public string strVgaCompareName = "";
		public string strDescription = "";
		public string strHdr = "";
		private string m_strCreateTime = "";
		public HdrInfo() {
		}
		public HdrInfo CloneItem() {
			return Clone() as HdrInfo;
		}
		public object Clone() {
			// Copies every field, and each field is an int or a string.
			return MemberwiseClone();
		}
	}
}
