/*
 * Models an endless grid of instants ZeroPoint plus k times Step, for every integer k, on both
 * sides of ZeroPoint. GetMaxRightTimePoint finds the first grid point at or after a time.
 * ContainsPoints and GetTimePoints start from that point to test or list the points in an
 * interval, after turning a negative interval around. Step is kept positive and is never zero.
 */
using System;
using System.Collections.Generic;

namespace EvviTia.Common.Time
{
	public class TimeSpanPeriodPoints : IDateTimePoints
	{
		public TimeSpanPeriodPoints(DateTime zeroPoint, TimeSpan step)
		{
			ZeroPoint = zeroPoint;
			Step = step;
		}

		private DateTime _zeroPoint;
		public DateTime ZeroPoint { get { return _zeroPoint; } set { _zeroPoint = value; } }

		private TimeSpan _step = new TimeSpan(0, 0, 1);
		public TimeSpan Step
		{
			get
			{
				return _step;
			}
			set
			{
				if (value == TimeSpan.Zero)
					throw new ArgumentException("Step can not be zero");
				// Duration makes a negative step positive, so minus 15 minutes is stored as 15
				// minutes.
				_step = value.Duration();
			}
		}

		#region Implementation of IDateTimePoints

		public bool ContainsPoints(DateTimeInterval dateTimeInterval)
		{
			if (dateTimeInterval.IsNegative)
			{
				dateTimeInterval = dateTimeInterval.Invert();
			}
			// An interval at least one step long must cover a grid point, so no search is needed.
			if (dateTimeInterval.Duration >= _step) return true;

			var maxRightDatePoint = GetMaxRightTimePoint(dateTimeInterval.Start);

			return dateTimeInterval.Contains(maxRightDatePoint);
		}

		public List<DateTime> GetTimePoints(DateTimeInterval dateTimeInterval)
		{
			if (dateTimeInterval.IsNegative)
			{
				dateTimeInterval = dateTimeInterval.Invert();
			}

			var datetime = GetMaxRightTimePoint(dateTimeInterval.Start);
			var retList = new List<DateTime>();
			while (dateTimeInterval.Contains(datetime))
			{
				retList.Add(datetime);
				// Adding past DateTime.MaxValue throws, and the catch ends the list there.
				try
				{
					datetime += Step;
				}
				catch
				{
					break;
				}
			}
			return retList;
		}

		#endregion

		/// <summary>
		/// Returns the last grid point at or before dateTime: with ZeroPoint 09:00 and Step 15
		/// minutes, 09:20 gives 09:30 minus one step, 09:15.
		/// </summary>
		public DateTime GetMaxLeftTimePoint(DateTime dateTime)
		{
			if (dateTime == ZeroPoint) return ZeroPoint;

			var maxRightTimePoint = GetMaxRightTimePoint(dateTime);
			if (maxRightTimePoint == dateTime) return dateTime;

			return maxRightTimePoint - Step;
		}

		/// <summary>
		/// Returns the first grid point at or after dateTime. With ZeroPoint 09:00 and Step 15
		/// minutes, 09:20 leaves 5 minutes over and gives 09:30. On the other side, 08:50 is 10
		/// minutes before ZeroPoint and gives 09:00.
		/// </summary>
		public DateTime GetMaxRightTimePoint(DateTime dateTime)
		{
			if (dateTime == ZeroPoint) return ZeroPoint;

			if (dateTime > ZeroPoint)
			{
				var span = dateTime.Subtract(ZeroPoint);

				TimeSpan remainder;
				TimeSpanExtender.DivRem(span, Step, out remainder);
				if (remainder == TimeSpan.Zero)
					return dateTime;
				return dateTime - remainder + Step;
			}
			var span1 = ZeroPoint.Subtract(dateTime);

			TimeSpan remainder1;
			TimeSpanExtender.DivRem(span1, Step, out remainder1);
			if (remainder1 == TimeSpan.Zero)
				return dateTime;
			return dateTime + remainder1;
		}
	}
}
