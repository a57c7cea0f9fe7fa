/*
 * Describes one CPU entry with scores, clock speeds and core count, and keeps the creation time as
 * text alongside its parsed DateTime.
 */
namespace Parameter {
	/* 부하검토 Cpu정보 리스트 */
	public class CpuInfo : System.ICloneable {
		public int nCpuPoint; // CPU 성능 점수
		public double nCpuSimilarPoint;
		public int nClockSpeed;
		public int nTurboSpeed;
		public int nNumberOfCores; // 코어 수(물리적 Core) , ex) 쿼드 Core == 4
		public string strCpuName = "";
		public string strCreateTime {
			get {
				return m_strCreateTime;
			}
			set {
				m_strCreateTime = value;
				try {
					// If the text does not match this format, or is null, the exception is
					// swallowed and dateCreateTime keeps its previous value.
					dateCreateTime = System.DateTime.ParseExact(m_strCreateTime, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
				} catch (System.Exception) {
				}
			}
		}
		public System.DateTime dateCreateTime {
			get;
			private set;
		}
		public int nRank = 1000000;
		public string strCpuCompareName = "";
		public int Sample;
		private string m_strCreateTime = "";
		public CpuInfo() {
		}
		public CpuInfo CloneItem() {
			return Clone() as CpuInfo;
		}
		public object Clone() {
			// Copies every field, and each field is a value type or a string.
			return MemberwiseClone();
		}
	}
}
