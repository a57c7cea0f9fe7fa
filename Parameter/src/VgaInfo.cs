/*
 * Describes one VGA entry with scores, clocks and memory size, and keeps the creation time as text
 * alongside its parsed DateTime.
 */
namespace Parameter {
	/* 부하검토 Vga정보 리스트 */
	public class VgaInfo : System.ICloneable {
		public int nVgaPoint; // VGA 성능 점수
		public double nVgaSimilarPoint;
		public int nCroeClock;
		public int nMemoryClock;
		public int nMaxMemory;
		public string strVgaName = "";
		public string strCreateTime {
			get {
				return m_strCreateTime;
			}
			set {
				m_strCreateTime = value;
				try {
					// If the text does not match this format, the failure is swallowed, so
					// dateCreateTime stays DateTime.MinValue or its last parsed value.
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
		public string strBusInterface = "";
		public int nRank = 1000000;
		public int Sample;
		private string m_strCreateTime = "";
		public VgaInfo() {
		}
		public VgaInfo CloneItem() {
			return Clone() as VgaInfo;
		}
		public object Clone() {
			// Copies every field, and each field is a value type or a string.
			return MemberwiseClone();
		}
	}
}
