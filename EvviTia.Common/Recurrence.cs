/*
 * Computes when a repeating event occurs, from the rule held in the public fields. GetNextPoint
 * and GetPeriodList both walk forward from StartDateTime and call CalculatePeriod on each pass.
 * CalculatePeriod dispatches on Type to a routine that snaps the cursor onto a real occurrence and
 * sets the cursor for the following pass. The walk stops at the end bound or after OccurrenceCount
 * passes, and throws if a pass fails to move forward. PeriodListIsEmpty checks seconds, minutes
 * and hourly rules against a grid of time points instead of walking. Weeks run Sunday to Saturday.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EvviTia.Common.Time;

namespace EvviTia.Common
{
	public class Recurrence
	{
		public RecurrenceType Type = RecurrenceType.Daily;
		/// <summary>
		/// StartDateTime anchors the first pass and supplies the start time of day. In EndDate
		/// mode, EndDateTime's date is the bound. Its time of day, minus the start's, gives each
		/// period's length.
		/// </summary>
		public DateTime StartDateTime = DateTime.Today;
		public DateTime EndDateTime = DateTime.Today;

		private int _interval = 1;
		/// <summary>
		/// Counts units per step for the seconds, minutes, hourly, daily interval, weekly and
		/// monthly rules. The yearly rules and the weekday or weekend daily modes ignore it.
		/// </summary>
		public int Interval
		{
			get { return _interval; }
			set
			{
				if (value <= 0)
					throw new ArgumentOutOfRangeException("value");

				_interval = value;
			}
		}

		public RecurrenceEndMode EndMode = RecurrenceEndMode.NoEnd;
		/// <summary>
		/// Read only in OccurrenceCount mode, where it caps the number of passes, including passes
		/// that land on deleted or changed days.
		/// </summary>
		public int OccurrenceCount = 10;
		public RecurrenceDailyMode DailyMode = RecurrenceDailyMode.Interval;
		/// <summary>
		/// A set of day flags. The weekly rule reads any combination, while the Nth rules test for
		/// All, WeekDays, WeekendDays or one single day.
		/// </summary>
		public DaysOfWeek DaysOfWeek = DaysOfWeek.Monday;
		/// <summary>
		/// GetDayOfMonth clamps days past the month's end to its last day.
		/// </summary>
		public int DayOfMonth = 1;
		/// <summary>
		/// Either Last, or a value whose number is used as the ordinal n. When DaysOfWeek is All,
		/// that number is the day of the month itself.
		/// </summary>
		public OccurrenceInMonth OccurrenceInMonth = OccurrenceInMonth.First;
		/// <summary>
		/// Used only by the yearly rules; a value outside 1 to 12 makes the DateTime constructor
		/// throw.
		/// </summary>
		public int MonthOfYear = 1;

		/// <summary>
		/// Returns the first occurrence strictly after from, or null if the bound or the count ends
		/// the walk first. Example: Daily, Interval 2, start on day 1 at 09:00, from day 4 at
		/// 10:00. The passes give day 1, then day 3, then day 5 at 09:00, which is returned.
		/// </summary>
		public DateTime? GetNextPoint(DateTime from)
		{
			if (Type == RecurrenceType.None) return null;

			var start = StartDateTime;
			var end = DateTime.MaxValue;
			// The bound is exclusive and set to the day after EndDateTime's date, so occurrences
			// anywhere on that last day still count.
			if (end > EndDateTime.Date.AddDays(1) && EndMode == RecurrenceEndMode.EndDate)
			{
				end = EndDateTime.Date.AddDays(1);
			}

			var optionEndModeOccur = EndMode == RecurrenceEndMode.OccurrenceCount;

			// Count mode is exempt because its walk ends on OccurrenceCount, not on a date.
			if (!optionEndModeOccur && end <= start) return null;

			var count = 0;
			var nextPeriod = StartDateTime;
			while (true)
			{
				count++;
				var currPeriod = nextPeriod;
				// CalculatePeriod may move currPeriod forward onto the real occurrence, and it
				// sets nextPeriod to the cursor for the next pass.
				CalculatePeriod(ref currPeriod, ref nextPeriod);
				// count rises before this test, so with OccurrenceCount 10 the eleventh pass ends
				// the walk.
				if (currPeriod >= end || (optionEndModeOccur && count > OccurrenceCount))
					break;
				// A pass that fails to advance would repeat forever, so it is turned into an
				// exception.
				if (currPeriod >= nextPeriod)
					throw new Exception(string.Format("The next date '{0}' must be more then current date '{1}'.", nextPeriod, currPeriod));
				if (currPeriod > from)
					return currPeriod;
			}
			return null;
		}

		/// <summary>
		/// The sub-day rules add Interval units directly; the others delegate. A Type not listed
		/// leaves both dates unchanged, which makes the callers' forward check throw.
		/// </summary>
		private void CalculatePeriod(ref DateTime currentDate, ref DateTime nextDate)
		{
			switch (Type)
			{
				case RecurrenceType.Seconds:
					nextDate = currentDate.AddSeconds(Interval);
					break;

				case RecurrenceType.Minutes:
					nextDate = currentDate.AddMinutes(Interval);
					break;

				case RecurrenceType.Hourly:
					nextDate = currentDate.AddHours(Interval);
					break;

				case RecurrenceType.Daily:
					CalculatePeriodDaily(ref currentDate, ref nextDate);
					break;

				case RecurrenceType.Weekly:
					CalculatePeriodWeekly(ref currentDate, ref nextDate);
					break;

				case RecurrenceType.Monthly:
					CalculatePeriodMonthly(ref currentDate, ref nextDate);
					break;

				case RecurrenceType.MontNth:
					CalculatePeriodMontNth(ref currentDate, ref nextDate);
					break;

				case RecurrenceType.Yearly:
					CalculatePeriodYearly(ref currentDate, ref nextDate);
					break;

				case RecurrenceType.YearNth:
					CalculatePeriodYearNth(ref currentDate, ref nextDate);
					break;
			}
		}

		/// <summary>
		/// Interval mode adds Interval days. The weekday and weekend modes first move a cursor that
		/// sits on the wrong kind of day, then set next to the following day of the right kind.
		/// From a Friday, next is Monday. In weekday mode a Saturday cursor becomes Monday, with
		/// Tuesday next.
		/// </summary>
		private void CalculatePeriodDaily(ref DateTime currentDate, ref DateTime nextDate)
		{
			if (DailyMode == RecurrenceDailyMode.Interval)
			{
				nextDate = currentDate.AddDays(Interval);
			}
			else if (DailyMode == RecurrenceDailyMode.WeekDays)
			{
				if (IsWeekEnd(currentDate))
					currentDate = NextWeekDay(currentDate);
				nextDate = NextWeekDay(currentDate);
			}
			else if (DailyMode == RecurrenceDailyMode.WeekendDays)
			{
				if (!IsWeekEnd(currentDate))
					currentDate = NextWeekEndDay(currentDate);
				nextDate = NextWeekEndDay(currentDate);
			}
		}

		/// <summary>
		/// Snaps the cursor to the next selected day in its week, or in the week Interval weeks on
		/// if none is left. It then sets next either to tomorrow, which the following pass snaps
		/// again, or to the Sunday Interval weeks on. Example: Monday and Wednesday, Interval 2,
		/// cursor on a Wednesday. No selected day remains from Thursday to Saturday, so next is
		/// that week's Sunday plus 14 days. The following pass walks from that Sunday to the
		/// Monday.
		/// </summary>
		private void CalculatePeriodWeekly(ref DateTime currentDate, ref DateTime nextDate)
		{
			if (!ContainsInDaysOfWeek(currentDate.DayOfWeek))
			{
				if (!ContainsRestWeekInDaysOfWeek(currentDate))
				{
					// Subtracting the DayOfWeek number reaches this week's Sunday, since Sunday is
					// 0; adding Interval times 7 reaches the Sunday of the target week.
					currentDate = currentDate.AddDays(-(int)currentDate.DayOfWeek).AddDays(Interval * 7);
				}

				// Steps day by day to the first selected day; AddDays keeps the time of day.
				while (!ContainsInDaysOfWeek(currentDate.DayOfWeek))
				{
					currentDate = currentDate.AddDays(1);
				}
			}

			if (ContainsRestWeekInDaysOfWeek(currentDate))
			{
				nextDate = currentDate.AddDays(1);
			}
			else
			{
				nextDate = currentDate.AddDays(-(int)currentDate.DayOfWeek).AddDays(Interval * 7);
			}
		}

		/// <summary>
		/// Moves the cursor to DayOfMonth in its month if that day has not passed, then sets next
		/// Interval months on; the next pass snaps next back to DayOfMonth. Example: DayOfMonth 31,
		/// cursor on the 10th of a 28-day month. The cursor becomes the 28th and next is the 28th
		/// of the following month. The next pass lifts that to the 31st of that 31-day month.
		/// </summary>
		private void CalculatePeriodMonthly(ref DateTime currentDate, ref DateTime nextDate)
		{
			// GetDayOfMonth builds its result at midnight, and the comparison includes the time of
			// day.
			var occur = GetDayOfMonth(currentDate, DayOfMonth);
			if (currentDate <= occur)
			{
				currentDate = occur;
			}
			else
			{
				// Moves from the passed occurrence, so the date snaps to DayOfMonth Interval months on.
				currentDate = GetDayOfMonth(occur.AddMonths(Interval), DayOfMonth);
			}
			nextDate = currentDate.AddMonths(Interval);
		}

		/// <summary>
		/// Except for Last with All, each branch follows one pattern. It finds the occurrence in
		/// the cursor's month and keeps it if not yet passed, or else takes the one Interval months
		/// later. It then sets next to the occurrence Interval months after the chosen one.
		/// </summary>
		private void CalculatePeriodMontNth(ref DateTime currentDate, ref DateTime nextDate)
		{
			// Meaningful only when DaysOfWeek is one day; any other value maps to Sunday and is
			// not used by the All, WeekDays or WeekendDays branches.
			var dow = GetDayOfWeek(DaysOfWeek);

			DateTime occurDate;
			if (OccurrenceInMonth == OccurrenceInMonth.Last)
			{
				if (DaysOfWeek == DaysOfWeek.All)
				{
					// Jumps to the last day of the cursor's month. Next lands Interval months on,
					// possibly short of the month's end, and the following pass moves it to that
					// month's last day.
					currentDate = new DateTime(currentDate.Year, currentDate.Month, System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar.GetDaysInMonth(currentDate.Year, currentDate.Month));
					nextDate = currentDate.AddMonths(Interval);
				}
				else if (DaysOfWeek == DaysOfWeek.WeekDays)
				{
					occurDate = GetLastWeekDayInMonth(currentDate);
					if (currentDate <= occurDate)
					{
						currentDate = occurDate;
					}
					else
					{
						currentDate = GetLastWeekDayInMonth(occurDate.AddMonths(Interval));
					}
					nextDate = GetLastWeekDayInMonth(currentDate.AddMonths(Interval));
				}
				else if (DaysOfWeek == DaysOfWeek.WeekendDays)
				{
					occurDate = GetLastWeekEndDayInMonth(currentDate);
					if (currentDate <= occurDate)
					{
						currentDate = occurDate;
					}
					else
					{
						currentDate = GetLastWeekEndDayInMonth(occurDate.AddMonths(Interval));
					}
					nextDate = GetLastWeekEndDayInMonth(currentDate.AddMonths(Interval));
				}
				else
				{
					occurDate = GetLastDayOfWeekInMonth(currentDate, dow);
					if (currentDate <= occurDate)
					{
						currentDate = occurDate;
					}
					else
					{
						currentDate = GetLastDayOfWeekInMonth(occurDate.AddMonths(Interval), dow);
					}
					nextDate = GetLastDayOfWeekInMonth(currentDate.AddMonths(Interval), dow);
				}
			}
			else
			{
				if (DaysOfWeek == DaysOfWeek.All)
				{
					// With All, the ordinal is the day of the month itself, and a month lacking
					// that day makes the constructor throw.
					occurDate = new DateTime(currentDate.Year, currentDate.Month, (int)OccurrenceInMonth);
					if (currentDate <= occurDate)
					{
						currentDate = occurDate;
					}
					else
					{
						currentDate = occurDate.AddMonths(Interval);
					}
					nextDate = currentDate.AddMonths(Interval);
				}
				else if (DaysOfWeek == DaysOfWeek.WeekDays)
				{
					// GetWeekDayInMonth counts Monday-to-Friday days from the 1st and returns the
					// n-th.
					occurDate = GetWeekDayInMonth(currentDate, (int)OccurrenceInMonth);
					if (currentDate <= occurDate)
					{
						currentDate = occurDate;
					}
					else
					{
						currentDate = GetWeekDayInMonth(occurDate.AddMonths(Interval), (int)OccurrenceInMonth);
					}
					nextDate = GetWeekDayInMonth(currentDate.AddMonths(Interval), (int)OccurrenceInMonth);
				}
				else if (DaysOfWeek == DaysOfWeek.WeekendDays)
				{
					occurDate = GetWeekEndDayInMonth(currentDate, (int)OccurrenceInMonth);
					if (currentDate <= occurDate)
					{
						currentDate = occurDate;
					}
					else
					{
						currentDate = GetWeekEndDayInMonth(occurDate.AddMonths(Interval), (int)OccurrenceInMonth);
					}
					nextDate = GetWeekEndDayInMonth(currentDate.AddMonths(Interval), (int)OccurrenceInMonth);
				}
				else
				{
					occurDate = GetDayOfWeekInMonth(currentDate, (int)OccurrenceInMonth, dow);
					if (currentDate <= occurDate)
					{
						currentDate = occurDate;
					}
					else
					{
						currentDate = GetDayOfWeekInMonth(occurDate.AddMonths(Interval), (int)OccurrenceInMonth, dow);
					}
					nextDate = GetDayOfWeekInMonth(currentDate.AddMonths(Interval), (int)OccurrenceInMonth, dow);
				}
			}
		}

		/// <summary>
		/// Takes DayOfMonth in MonthOfYear of the cursor's year, or a year later if it has passed;
		/// Interval is not used. Example: MonthOfYear 2 and DayOfMonth 29, cursor on the first of
		/// March in a leap year. The occurrence has passed, and a year on gives February 28.
		/// GetDayOfMonth keeps the 28th because 29 overflows that month.
		/// </summary>
		private void CalculatePeriodYearly(ref DateTime currentDate, ref DateTime nextDate)
		{
			var occur = GetDayOfMonth(new DateTime(currentDate.Year, MonthOfYear, 1), DayOfMonth);
			if (currentDate <= occur)
			{
				currentDate = occur;
			}
			else
			{
				currentDate = GetDayOfMonth(occur.AddYears(1), DayOfMonth);
			}
			nextDate = currentDate.AddYears(1);
		}

		/// <summary>
		/// Same pattern as CalculatePeriodMontNth, but the month is always MonthOfYear and steps
		/// are one year, ignoring Interval.
		/// </summary>
		private void CalculatePeriodYearNth(ref DateTime currentDate, ref DateTime nextDate)
		{
			var dow = GetDayOfWeek(DaysOfWeek);

			DateTime occurDate;
			if (OccurrenceInMonth == OccurrenceInMonth.Last)
			{
				if (DaysOfWeek == DaysOfWeek.All)
				{
					// Next is one year on and can fall short of a longer February's end. The
					// following pass compares it with that year's last day and moves it forward.
					occurDate = new DateTime(currentDate.Year, MonthOfYear, System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar.GetDaysInMonth(currentDate.Year, MonthOfYear));
					if (currentDate <= occurDate)
					{
						currentDate = occurDate;
					}
					else
					{
						currentDate = occurDate.AddYears(1);
					}
					nextDate = currentDate.AddYears(1);
				}
				else if (DaysOfWeek == DaysOfWeek.WeekDays)
				{
					occurDate = GetLastWeekDayInMonth(new DateTime(currentDate.Year, MonthOfYear, 1));
					if (currentDate <= occurDate)
					{
						currentDate = occurDate;
					}
					else
					{
						currentDate = GetLastWeekDayInMonth(occurDate.AddYears(1));
					}
					nextDate = GetLastWeekDayInMonth(currentDate.AddYears(1));
				}
				else if (DaysOfWeek == DaysOfWeek.WeekendDays)
				{
					occurDate = GetLastWeekEndDayInMonth(new DateTime(currentDate.Year, MonthOfYear, 1));
					if (currentDate <= occurDate)
					{
						currentDate = occurDate;
					}
					else
					{
						currentDate = GetLastWeekEndDayInMonth(occurDate.AddYears(1));
					}
					nextDate = GetLastWeekEndDayInMonth(currentDate.AddYears(1));
				}
				else
				{
					occurDate = GetLastDayOfWeekInMonth(new DateTime(currentDate.Year, MonthOfYear, 1), dow);
					if (currentDate <= occurDate)
					{
						currentDate = occurDate;
					}
					else
					{
						currentDate = GetLastDayOfWeekInMonth(occurDate.AddYears(1), dow);
					}
					nextDate = GetLastDayOfWeekInMonth(currentDate.AddYears(1), dow);
				}
			}
			else
			{
				if (DaysOfWeek == DaysOfWeek.All)
				{
					occurDate = new DateTime(currentDate.Year, MonthOfYear, (int)OccurrenceInMonth);
					if (currentDate <= occurDate)
					{
						currentDate = occurDate;
					}
					else
					{
						currentDate = occurDate.AddYears(1);
					}
					nextDate = currentDate.AddYears(1);
				}
				else if (DaysOfWeek == DaysOfWeek.WeekDays)
				{
					occurDate = GetWeekDayInMonth(new DateTime(currentDate.Year, MonthOfYear, 1), (int)OccurrenceInMonth);
					if (currentDate <= occurDate)
					{
						currentDate = occurDate;
					}
					else
					{
						currentDate = GetWeekDayInMonth(occurDate.AddYears(1), (int)OccurrenceInMonth);
					}
					nextDate = GetWeekDayInMonth(currentDate.AddYears(1), (int)OccurrenceInMonth);
				}
				else if (DaysOfWeek == DaysOfWeek.WeekendDays)
				{
					occurDate = GetWeekEndDayInMonth(new DateTime(currentDate.Year, MonthOfYear, 1), (int)OccurrenceInMonth);
					if (currentDate <= occurDate)
					{
						currentDate = occurDate;
					}
					else
					{
						currentDate = GetWeekEndDayInMonth(occurDate.AddYears(1), (int)OccurrenceInMonth);
					}
					nextDate = GetWeekEndDayInMonth(currentDate.AddYears(1), (int)OccurrenceInMonth);
				}
				else
				{
					occurDate = GetDayOfWeekInMonth(new DateTime(currentDate.Year, MonthOfYear, 1), (int)OccurrenceInMonth, dow);
					if (currentDate <= occurDate)
					{
						currentDate = occurDate;
					}
					else
					{
						currentDate = GetDayOfWeekInMonth(occurDate.AddYears(1), (int)OccurrenceInMonth, dow);
					}
					nextDate = GetDayOfWeekInMonth(currentDate.AddYears(1), (int)OccurrenceInMonth, dow);
				}
			}
		}

		/// <summary>
		/// Lists the occurrences overlapping from to to, minus those on deleted or changed days,
		/// then adds the changed occurrences that overlap the same window. The lower bound is the
		/// later of from and StartDateTime. The upper bound is to, cut in EndDate mode to the day
		/// after EndDateTime's date.
		/// </summary>
		public Period[] GetPeriodList(DateTime from, DateTime to, IRecurrenceException[] changedList, IRecurrenceException[] deletedList)
		{
			if (Type == RecurrenceType.None) return new Period[0];

			var start = from;
			if (start < StartDateTime)
				start = StartDateTime;

			if (start >= to) return new Period[0];

			var end = to;
			if (end > EndDateTime.Date.AddDays(1) && EndMode == RecurrenceEndMode.EndDate)
			{
				end = EndDateTime.Date.AddDays(1);
			}

			var optionEndModeOccur = EndMode == RecurrenceEndMode.OccurrenceCount;

			if (!optionEndModeOccur && (end <= from || end <= start)) return new Period[0];

			var list = new List<Period>();
			var count = 0;
			// The walk starts at StartDateTime whatever from is, so earlier occurrences are
			// computed and then filtered.
			var currPeriod = StartDateTime;
			while (true)
			{
				count++;
				var period = new Period(end, end);
				var nextPeriod = currPeriod;
				// The roles are swapped from GetNextPoint: nextPeriod receives the snapped
				// occurrence and currPeriod the cursor for the next pass.
				CalculatePeriod(ref nextPeriod, ref currPeriod);
				period.StartDateTime = nextPeriod;
				// Length comes from the two times of day: start 09:00 and end 10:30 give 1:30 for
				// every period. An end time earlier than the start time gives a negative length.
				period.EndDateTime = nextPeriod.Add(EndDateTime.TimeOfDay - StartDateTime.TimeOfDay);
				if (period.StartDateTime >= end || (optionEndModeOccur && count > OccurrenceCount))
					break;
				if (nextPeriod >= currPeriod)
					throw new Exception(string.Format("The next date '{0}' must be more then current date '{1}'.", currPeriod, nextPeriod));
				// Skipped occurrences were already counted above, so they still use up
				// OccurrenceCount.
				if (IsDeletedDate(nextPeriod, deletedList) || IsChangedDate(nextPeriod, changedList))
					continue;
				// Kept when its end reaches start, so an occurrence still running at from is
				// included.
				if (period.EndDateTime >= start)
					list.Add(period);
			}

			// Changed occurrences come after the regular ones with their own times, and the array
			// is not re-sorted.
			if (changedList != null)
			{
				foreach (var recurrenceException in changedList)
				{
					var period = new Period(end, end);
					period.StartDateTime = recurrenceException.OccurrenceStart;
					period.EndDateTime = recurrenceException.OccurrenceEnd;
					// Whole-day exceptions keep only the dates of both ends, at midnight.
					if (recurrenceException.OccurrenceWholeDay)
					{
						period.StartDateTime = period.StartDateTime.Date;
						period.EndDateTime = period.EndDateTime.Date;
					}
					// A strict overlap test, so a changed period that only touches a bound is left
					// out.
					if (period.StartDateTime < end && period.EndDateTime > start)
						list.Add(period);
				}
			}

			return list.ToArray();
		}

		/// <summary>
		/// Seconds, minutes and hourly rules without a count are checked on a grid of StartDateTime
		/// plus multiples of the step, so no walk over many short occurrences is needed. Every
		/// other rule builds the list and tests its length.
		/// </summary>
		public bool PeriodListIsEmpty(DateTime from, DateTime to)
		{
			if ((Type == RecurrenceType.Seconds || Type == RecurrenceType.Minutes || Type == RecurrenceType.Hourly)
				&& (EndMode == RecurrenceEndMode.NoEnd || EndMode == RecurrenceEndMode.EndDate))
			{
				var timeSpan = TimeSpan.MaxValue;
				switch (Type)
				{
					case RecurrenceType.Seconds:
						// Example: Minutes with Interval 15 gives a 15-minute step.
						timeSpan = new TimeSpan(0, 0, Interval);
						break;
					case RecurrenceType.Minutes:
						timeSpan = new TimeSpan(0, Interval, 0);
						break;
					case RecurrenceType.Hourly:
						timeSpan = new TimeSpan(Interval, 0, 0);
						break;
				}
				var checkIntervals = new TimeSpanPeriodPoints(StartDateTime, timeSpan);
				var interval = new DateTimeInterval(from, to);

				// The grid runs both ways from its zero point, so it is cut at StartDateTime, as
				// the iterative check starts there.
				if (EndMode == RecurrenceEndMode.NoEnd)
					return !new IntervalFixedTimePoints(checkIntervals, new DateTimeInterval(StartDateTime, DateTime.MaxValue)).ContainsPoints(interval);
				if (EndMode == RecurrenceEndMode.EndDate)
				{
					var fixedInterval = new IntervalFixedTimePoints(checkIntervals, new DateTimeInterval(StartDateTime, EndDateTime));
					return !fixedInterval.ContainsPoints(interval);
				}
				
				throw new NotSupportedException();
			}
			// No exception lists are passed, so deleted or changed days still count as occurrences
			// here.
			var list = GetPeriodList(from, to, null, null);
			return list == null || list.Length == 0;
		}

		/// <summary>
		/// True when any deleted entry falls on the same calendar day; a null list means nothing is
		/// deleted.
		/// </summary>
		private bool IsDeletedDate(DateTime date, IEnumerable<IRecurrenceException> deletedList)
		{
			if (deletedList != null)
			{
				foreach (var recurrenceException in deletedList)
				{
					// Both are compared by day, so an exception matches its day's occurrence at any
					// time.
					if (recurrenceException.Date.Date == date.Date) return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same day-only match as IsDeletedDate, applied to the changed entries.
		/// </summary>
		private bool IsChangedDate(DateTime date, IEnumerable<IRecurrenceException> changedList)
		{
			if (changedList != null)
			{
				foreach (var recurrenceException in changedList)
				{
					if (recurrenceException.Date.Date == date.Date) return true;
				}
			}
			return false;
		}

		#region Private methods

		private bool ContainsInDaysOfWeek(DayOfWeek dayOfWeek)
		{
			// A bitwise test of that day's flag against the selected set.
			return (DaysOfWeek & GetDaysOfWeek(dayOfWeek)) > 0;
		}

		/// <summary>
		/// True if a selected day follows date's weekday before the week ends on Saturday (6); on a
		/// Saturday it is always false.
		/// </summary>
		private bool ContainsRestWeekInDaysOfWeek(DateTime date)
		{
			for (var i = (int)date.DayOfWeek + 1; i <= 6; i++)
			{
				if (ContainsInDaysOfWeek((DayOfWeek)i)) return true;
			}
			return false;
		}

		private static DaysOfWeek GetDaysOfWeek(DayOfWeek dayOfWeek)
		{
			switch (dayOfWeek)
			{
				case DayOfWeek.Sunday: return DaysOfWeek.Sunday;
				case DayOfWeek.Monday: return DaysOfWeek.Monday;
				case DayOfWeek.Tuesday: return DaysOfWeek.Tuesday;
				case DayOfWeek.Wednesday: return DaysOfWeek.Wednesday;
				case DayOfWeek.Thursday: return DaysOfWeek.Thursday;
				case DayOfWeek.Friday: return DaysOfWeek.Friday;
				case DayOfWeek.Saturday: return DaysOfWeek.Saturday;
				default: return DaysOfWeek.Sunday;
			}
		}

		/// <summary>
		/// A value holding several days or none falls to the default, Sunday.
		/// </summary>
		private static DayOfWeek GetDayOfWeek(DaysOfWeek daysOfWeek)
		{
			switch (daysOfWeek)
			{
				case DaysOfWeek.Sunday: return DayOfWeek.Sunday;
				case DaysOfWeek.Monday: return DayOfWeek.Monday;
				case DaysOfWeek.Tuesday: return DayOfWeek.Tuesday;
				case DaysOfWeek.Wednesday: return DayOfWeek.Wednesday;
				case DaysOfWeek.Thursday: return DayOfWeek.Thursday;
				case DaysOfWeek.Friday: return DayOfWeek.Friday;
				case DaysOfWeek.Saturday: return DayOfWeek.Saturday;
				default: return DayOfWeek.Sunday;
			}
		}

		private static bool IsWeekEnd(DateTime date)
		{
			return (date.DayOfWeek == DayOfWeek.Sunday || date.DayOfWeek == DayOfWeek.Saturday);
		}

		/// <summary>
		/// Always moves at least one day: Friday and Saturday both lead to Monday.
		/// </summary>
		private static DateTime NextWeekDay(DateTime date)
		{
			var d = date.AddDays(1);
			while (IsWeekEnd(d)) d = d.AddDays(1);
			return d;
		}

		/// <summary>
		/// Always moves at least one day: a weekday leads to Saturday, Saturday to Sunday, and
		/// Sunday to the next Saturday.
		/// </summary>
		private static DateTime NextWeekEndDay(DateTime date)
		{
			var d = date.AddDays(1);
			while (!IsWeekEnd(d)) d = d.AddDays(1);
			return d;
		}

		/// <summary>
		/// Returns dayOfMonth in date's month at midnight, clamped to the last day: 31 in a 30-day
		/// month gives the 30th.
		/// </summary>
		private static DateTime GetDayOfMonth(DateTime date, int dayOfMonth)
		{
			var d = new DateTime(date.Year, date.Month, 1);
			if (d.AddDays(dayOfMonth - 1).Month == d.Month)
			{
				return d.AddDays(dayOfMonth - 1);
			}
			return d.AddMonths(1).AddDays(-1);
		}

		/// <summary>
		/// Counts Monday-to-Friday days from the 1st and returns the dayNumber-th; any value below
		/// 1 returns the first. With dayNumber 3 in a month that starts on a Monday, it returns the
		/// 3rd. Throws when the month has fewer such days.
		/// </summary>
		private static DateTime GetWeekDayInMonth(DateTime date, int dayNumber)
		{
			var d = new DateTime(date.Year, date.Month, 1);
			var num = 0;
			for (var i = 0; i < System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar.GetDaysInMonth(date.Year, date.Month); i++)
			{
				if (!IsWeekEnd(d.AddDays(i)))
				{
					num++;
					if (num >= dayNumber)
					{
						return d.AddDays(i);
					}
				}
			}
			throw new Exception(string.Format("The '{0}' weekday was not found for '{1}' date.", dayNumber, d));
		}

		private static DateTime GetWeekEndDayInMonth(DateTime date, int dayNumber)
		{
			var d = new DateTime(date.Year, date.Month, 1);
			var num = 0;
			for (var i = 0; i < System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar.GetDaysInMonth(date.Year, date.Month); i++)
			{
				if (IsWeekEnd(d.AddDays(i)))
				{
					num++;
					if (num >= dayNumber)
					{
						return d.AddDays(i);
					}
				}
			}
			throw new Exception(string.Format("The '{0}' weekend day was not found for '{1}' date.", dayNumber, d));
		}

		/// <summary>
		/// Same counting for one weekday: only some months have a fifth Friday, and the others
		/// throw.
		/// </summary>
		private static DateTime GetDayOfWeekInMonth(DateTime date, int dayNumber, DayOfWeek dayOfWeek)
		{
			var d = new DateTime(date.Year, date.Month, 1);
			var num = 0;
			for (var i = 0; i < System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar.GetDaysInMonth(date.Year, date.Month); i++)
			{
				if (d.AddDays(i).DayOfWeek == dayOfWeek)
				{
					num++;
					if (num >= dayNumber)
					{
						return d.AddDays(i);
					}
				}
			}
			throw new Exception(string.Format("The '{0}' day of week was not found for '{1}' date.", dayNumber, d));
		}

		/// <summary>
		/// Steps back from the month's last day, at midnight, to the closest Monday-to-Friday day.
		/// </summary>
		private static DateTime GetLastWeekDayInMonth(DateTime date)
		{
			var d = new DateTime(date.Year, date.Month, System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar.GetDaysInMonth(date.Year, date.Month));
			while (IsWeekEnd(d)) d = d.AddDays(-1);
			return d;
		}

		private static DateTime GetLastWeekEndDayInMonth(DateTime date)
		{
			var d = new DateTime(date.Year, date.Month, System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar.GetDaysInMonth(date.Year, date.Month));
			while (!IsWeekEnd(d)) d = d.AddDays(-1);
			return d;
		}

		private static DateTime GetLastDayOfWeekInMonth(DateTime date, DayOfWeek dayOfWeek)
		{
			var d = new DateTime(date.Year, date.Month, System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar.GetDaysInMonth(date.Year, date.Month));
			while (d.DayOfWeek != dayOfWeek) d = d.AddDays(-1);
			return d;
		}

		#endregion
	}

}
