/*
 * Models an inclusive integer interval that can be parsed from text, plus a NullRange that
 * contains and overlaps nothing even though its bounds are 0.
 */
using System;

namespace Melvator.Util
{
	public class Range
	{
		public Range()
		{
		}

		public Range(int from, int to)
		{
			From = from;
			To = to;
		}

		public int From { get; set; }
		public int To { get; set; }

		public virtual bool Contains(int x)
		{
			return x >= From && x <= To;
		}

		public virtual bool Overlap(Range other)
		{
			// Touching ends count as overlap: 1-3 overlaps 3-6.
			return From <= other.To && To >= other.From;
		}

		public override string ToString()
		{
			return $"{From}-{To}";
		}

		public static Range Parse(string version)
		{
			// Any of '-', '~' or ',' separates. "5" gives 5-5, "7~3" is reordered to 3-7, and
			// parts after the second are ignored; a leading minus as in "-5" leaves an empty first
			// part, so the result is null.
			var parts = version.Split(new char[] { '-', '~', ',' });
			int len = parts.Length;

			if (len <= 0)
			{
				return null;
			}

			if (len == 1)
			{
				int v;
				if (int.TryParse(parts[0], out v))
				{
					return new Range(v, v);
				}
				return null;
			}

			if (len >= 2)
			{
				int v1, v2;
				if (int.TryParse(parts[0], out v1) && int.TryParse(parts[1], out v2))
				{
					if (v1 < v2)
					{
						return new Range(v1, v2);
					}
					return new Range(v2, v1);
				}
				return null;
			}
			return null;
		}
	}

	public class NullRange : Range
	{
		public NullRange()
			: base()
		{
		}

		public override bool Contains(int x)
		{
			return false;
		}

		public override bool Overlap(Range other)
		{
			return false;
		}
	}
}
