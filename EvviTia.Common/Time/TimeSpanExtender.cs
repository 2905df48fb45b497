/*
 * Divides one TimeSpan by another at tick level, returning the quotient and giving the remainder
 * as a TimeSpan.
 */
using System;

namespace EvviTia.Common.Time
{
	public static class TimeSpanExtender
	{
		public static long DivRem(TimeSpan a, TimeSpan b, out TimeSpan remainder)
		{
			long rem;
			var quotient = MathEx.DivRem(a.Ticks, b.Ticks, out rem);
			remainder = new TimeSpan(rem);
			return quotient;
		}
	}
}
