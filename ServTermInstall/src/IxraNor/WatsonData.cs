/*
 * Declares two flat packet layouts. Pack=1 keeps their fields in order with no padding, so Marshal
 * can turn each one into an exact byte block and back. Each ByValTStr string takes exactly
 * SizeConst bytes inline (ANSI by default), and at most SizeConst−1 characters survive, plus a
 * terminating null.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace IxraNor
{
	[StructLayout(LayoutKind.Sequential, Pack=1)]  
	public struct JBLocnPacket {
		public Int16 checkSum;		// byte 0-1
		public Int16 result;			// 2-3
		public Int16 reason;			// 4-5
		public byte txtype;			// 6
		/// <summary>
		/// Offsets continue with nth at 7, tot at 8–9, dataLen at 10–11, totDataLen at 12–13,
		/// lanritecId at 14, apiKey at 65, softwareType at 146, checkVal at 148 and buf at 152.
		/// That gives 428 bytes in all.
		/// </summary>
		public byte nth;
		public Int16 tot;
		public Int16 dataLen;
		public Int16 totDataLen;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=51)] public string lanritecId;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=81)] public string apiKey;
		public Int16 softwareType;
		public Int32 checkVal;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=276)]	public string buf;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]  
	public struct JBillPacket {
		public Int16 checkSum;
  public Int16 softwareType;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=81)] public string hardwareId;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=81)] public string apiKey;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=21)] public string locnId;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=51)] public string lanritecId;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=21)]
  public string serviceTag;
		public Int32 yyyymmdd;
		public Int32 hhmmss;
		public Int16 txtype;
		public Int16 storeno;
		public Int32 last_yyyymmdd;
		public Int32 last_hhmmss;
		public Int16 daysLeft;
		public Int16 result;
		public Int16 reason;
		public Int32 last_nCnt;
		public Int32 checkval;
		public Int16 isManual;
		public Int32 flags;
		public byte jbTermNo;
		public byte nTerminals;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=17)] public string serNo;
		public byte isDemo;
		public byte reserved;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)] public string outbuf;
	}

}
