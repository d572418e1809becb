using System;
using System.Threading;

namespace Melvator.Util
{
	[Serializable]
	public class RandomWrapper : Random
	{
		public RandomWrapper():base(){}
		public RandomWrapper(int seed):base(seed){}

		public override int Next()
		{
			return base.Next();
		}

		public override int Next(int maxValue)
		{
			if (maxValue == 0 || maxValue == 1)
			{
				return 0;
			}
			return base.Next(maxValue);
		}

		public override int Next(int minValue, int maxValue)
		{
			if (minValue == maxValue || minValue + 1 == maxValue)
			{
				return minValue;
			}
			return base.Next(minValue, maxValue);
		}
	}

	public static class RandomHelper
	{
		[ThreadStatic]
		static RandomWrapper rng;

		static int seedCounter = new RandomWrapper().Next();

		public static RandomWrapper Instance
		{
			get
			{
				if (rng == null)
				{
					int seed = Interlocked.Increment(ref seedCounter);
					rng = new RandomWrapper(seed);
				}
				return rng;
			}
		}

		public static void SetSeedCounter(int seed)
		{
			seedCounter = seed;
		}
	}
}
