/*
 * Holds ten public string fields about the operating system, hardware, devices and a report; each
 * starts empty, not null.
 */
using System;

namespace Controll
{
	public class ReportJson{
		public String OsInfo="";
		public String CpuName="";
		public String OsMotherBoardName="";
		public String MemorySize="";
		public String VgaList="";
		public String HdrList="";
		public String Usb3List="";
		public String DeviceNameList="";
		public String OtherInfo="";
		public String DetectReport="";
		
	}
}
