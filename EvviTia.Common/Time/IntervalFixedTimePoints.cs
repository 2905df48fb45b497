/*
 * Restricts another set of time points to a fixed window. Each query is first intersected with
 * Interval. With no overlap it answers false or an empty list; otherwise it passes the overlap to
 * the wrapped points. The one-argument constructor uses today's midnight to tomorrow's midnight as
 * the window.
 */
using System;
using System.Collections.Generic;

namespace EvviTia.Common.Time
{
	public class IntervalFixedTimePoints : IDateTimePoints
	{
		public IntervalFixedTimePoints(IDateTimePoints dateTimePoints)
			: this(dateTimePoints, new DateTimeInterval(DateTime.Today, DateTime.Today.AddDays(1)))
		{

		}
		public IntervalFixedTimePoints(IDateTimePoints dateTimePoints, DateTimeInterval interval)
		{
			if (dateTimePoints == null) throw new ArgumentNullException("dateTimePoints");
			DateTimePoints = dateTimePoints;
			Interval = interval;
		}

		private DateTimeInterval interval;
		public DateTimeInterval Interval { get { return interval; } set { interval = value; } }

		private IDateTimePoints dateTimePoints;
		public IDateTimePoints DateTimePoints { get { return dateTimePoints; } private set { dateTimePoints = value; } }

		#region Implementation of IDateTimePoints

		/// <summary>
		/// Points outside Interval are never reported, even when the wrapped grid has them.
		/// </summary>
		public bool ContainsPoints(DateTimeInterval dateTimeInterval)
		{
			var intersection = Interval.Intersect(dateTimeInterval);
			if(!intersection.HasValue) return false;

			return DateTimePoints.ContainsPoints(intersection.Value);
		}

		public List<DateTime> GetTimePoints(DateTimeInterval dateTimeInterval)
		{
			var intersection = Interval.Intersect(dateTimeInterval);
			if (!intersection.HasValue) return new List<DateTime>();

			return DateTimePoints.GetTimePoints(intersection.Value);
		}

		#endregion

	}
}
