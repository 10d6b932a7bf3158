/*
 * Converts between DateTime values, seconds since the Unix epoch and packed integer forms of dates
 * and times. Dates pack as year*10000+month*100+day and times as hour*10000+minute*100+second. The
 * string form joins them as eight and six digits around an underscore, and DateTimeFromDtTmStr
 * parses it back. The current-time helpers use local time from DateTime.Now.
 */
using System;
using System.Data.SqlTypes;

namespace IxraNor
{
	internal class DateUtils
	{
		// Ticks are .1 microseconds... convert to seconds
		public const long DT_TICKS_PER_SECOND = 10000000;	// 10 ** 7

		public const int SECS_PER_HOUR = (60 * 60);
		public const int SECS_PER_DAY = (24 * SECS_PER_HOUR);

		public static int GetCurYYYYMMDD()
		{
			int yyyymmdd, hhmmss;
			// Both parts come from a single read of the clock, so they always match.
			GetCurYYYYMMDDHHMMSS(out yyyymmdd, out hhmmss);
			return yyyymmdd;
		}

		public static int GetCurHHMMSS()
		{
			int yyyymmdd, hhmmss;
			GetCurYYYYMMDDHHMMSS(out yyyymmdd, out hhmmss);
			return hhmmss;
		}

		public static void GetCurYYYYMMDDHHMMSS(out int yyyymmdd, out int hhmmss) 
		{
			var dt = DateTime.Now;
			yyyymmdd = dt.Year*10000+dt.Month*100+dt.Day;
			// For example, 14:30:05 packs to 143005.
			hhmmss = dt.Hour*10000+dt.Minute*100+dt.Second;
		}

		public static string GetCurYYYYMMDDHHMMSS() 
		{
			int yyyymmdd, hhmmss;
			GetCurYYYYMMDDHHMMSS(out yyyymmdd, out hhmmss);
			// Zero padding keeps the widths fixed, so 9:05:03 becomes 090503.
			return String.Format("{0:00000000}_{1:000000}", yyyymmdd, hhmmss);
		}

		public static DateTime unixTsecsToDateTime(int unixTimeSecs)
		{
			// The epoch DateTime has an unspecified Kind, so no time-zone conversion is applied.
			var dt = new DateTime(1970,1,1,0,0,0,0);
			return dt.AddSeconds(unixTimeSecs);
		}

		public static string YrMonDayHrMinSecToStr(int yr, int mon, int day, int hr, int min, int sec)
		{
			var s = String.Format("{0:0000}{1:00}{2:00}_{3:00}{4:00}{5:00}", yr,mon,day,hr,min,sec);
			return s;
		}

		/// <summary>
		/// A non-positive input sets both outputs to zero and returns "00000000_000000". For
		/// example, 86400 gives 19700102, 0 and "19700102_000000".
		/// </summary>
		public static string unixTsecsToYYYYMMDD_HHMMSS(int unixTimeSecs, out int yyyymmdd, out int hhmmss)
		{
			int yr, month, day;
			int hr, min, sec;

			if (unixTimeSecs > 0)
			{
				DateTime dt = unixTsecsToDateTime(unixTimeSecs);
				yr = dt.Year;
				month = dt.Month;
				day = dt.Day;
				hr = dt.Hour;
				min = dt.Minute;
				sec = dt.Second;
				yyyymmdd = yr*10000 + month*100 + day;
				hhmmss = hr*10000 + min*100 + sec;
			}
			else
			{
				yyyymmdd = hhmmss = 0;
				hr = min = sec = 0;
				day = month = yr = 0;
			}

			return YrMonDayHrMinSecToStr(yr,month,day,hr,min,sec);
		}

		public static int GetCurTimeSecs()
		{
			var dt = System.DateTime.Now;
			// For example, 01:02:03 gives 3600+120+3 = 3723.
			var ret = (dt.Hour * SECS_PER_HOUR) + (dt.Minute * 60) + dt.Second;
			return ret;
		}

		public static string DateTimeToDtTmStr(DateTime dt)
		{
			var ret = YrMonDayHrMinSecToStr(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
			return ret;
		}

		public static void DateTimeFromDtTmStr(string dtTmStr, out DateTime dt)
		{
			// Only a 15-character string with an underscore at index 8 is parsed, and anything
			// else yields DateTime.MinValue. Out-of-range fields make the DateTime constructor
			// throw.
			if (dtTmStr.Length == 15  &&  dtTmStr[8] == '_')
			{
				int yr = TalroLor.CUtils.atoi(dtTmStr.Substring(0,4));
				int mon = TalroLor.CUtils.atoi(dtTmStr.Substring(4,2));
				int day = TalroLor.CUtils.atoi(dtTmStr.Substring(6,2));
				int hr = TalroLor.CUtils.atoi(dtTmStr.Substring(9,2));
				int min = TalroLor.CUtils.atoi(dtTmStr.Substring(11,2));
				int sec = TalroLor.CUtils.atoi(dtTmStr.Substring(13,2));
				dt = new DateTime(yr,mon,day,hr,min,sec);
			}
			else
				dt = DateTime.MinValue;
		}


		public static int GetDateTimeYYYYMMDD(DateTime dt)
		{
			var yyyymmdd = dt.Year * 10000 + dt.Month*100 + dt.Day;
			return yyyymmdd;
		}
		
		public static int GetDateTimeHHMMSS(DateTime dt)
		{
			var hhmmss = dt.Hour * 10000 + dt.Minute*100 + dt.Second;
			return hhmmss;
		}

		/// <summary>
		/// Each tick count is divided to whole seconds before subtracting, so fractions are
		/// dropped. For example, midnight at the start of 1970-01-02 gives 86400.
		/// </summary>
		public static int DateTimeToSecs(DateTime dt)
		{
			var ticksSince1601 = dt.Ticks;
			var tickSecsSince1601 = ticksSince1601/DT_TICKS_PER_SECOND;

			// use the offset constant for 1/1/1970 to index from 1/1/1970
			var tickFrom1601To1970 = new DateTime(1970,1,1).Ticks;
			var tickSecsFrom1601To1970 = tickFrom1601To1970/DT_TICKS_PER_SECOND;
			var unixSecs = (int) (tickSecsSince1601 - tickSecsFrom1601To1970);
			return unixSecs;
		}

		public static int DateTimeSecsDiff(DateTime dt1, DateTime dt2)
		{
			// The result is positive when dt2 is later. Fractions are truncated toward zero, so a
			// 1.9 second gap gives 1.
			var ticksDiff = (dt2.Ticks - dt1.Ticks) / DT_TICKS_PER_SECOND;
			return (int) ticksDiff;
		}


	}
}
