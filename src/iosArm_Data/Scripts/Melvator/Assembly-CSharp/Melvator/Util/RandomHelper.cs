/*
 * Supplies random numbers whose full generator state can be serialized and restored. RandomWrapper
 * seeds and advances its own 56-slot array, and every Next and NextDouble override draws from
 * InternalSample rather than the base class, so GetObjectData and the serialization constructor
 * capture all that matters. RandomHelper.Instance lazily creates one generator per thread, seeding
 * each from a shared counter incremented atomically so that threads get distinct seeds.
 */
using System;
using System.Runtime.Serialization;
using System.Threading;

namespace Melvator.Util
{
	// Keeps its own state (the subtractive generator that System.Random has always used), so that
	// UserSchema.RandomSave can serialize it on .NET, where System.Random itself isn't serializable.
	[Serializable]
	public class RandomWrapper : Random, ISerializable
	{
		private const int MBIG = int.MaxValue;
		private const int MSEED = 161803398;

		private int[] seedArray = new int[56];
		private int inext;
		private int inextp;

		public RandomWrapper():this(Environment.TickCount){}
		public RandomWrapper(int seed):base(seed)
		{
			// Negating int.MinValue overflows, so it is mapped to int.MaxValue first.
			int mj = MSEED - (seed == int.MinValue ? int.MaxValue : Math.Abs(seed));
			this.seedArray[55] = mj;
			int mk = 1;
			for (int i = 1; i < 55; i++)
			{
				// Stepping by 21 modulo 55 fills slots 1 to 54 in a scattered order.
				int ii = (21 * i) % 55;
				this.seedArray[ii] = mk;
				mk = mj - mk;
				if (mk < 0) mk += MBIG;
				mj = this.seedArray[ii];
			}
			for (int k = 1; k < 5; k++)
			{
				for (int i = 1; i < 56; i++)
				{
					this.seedArray[i] -= this.seedArray[1 + (i + 30) % 55];
					if (this.seedArray[i] < 0) this.seedArray[i] += MBIG;
				}
			}
			this.inext = 0;
			// The two cursors stay 21 apart; InternalSample pre-increments and wraps 56 to 1, so
			// slot 0 is never read.
			this.inextp = 21;
		}

		protected RandomWrapper(SerializationInfo info, StreamingContext context)
		{
			this.seedArray = (int[])info.GetValue("seedArray", typeof(int[]));
			this.inext = info.GetInt32("inext");
			this.inextp = info.GetInt32("inextp");
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("seedArray", this.seedArray);
			info.AddValue("inext", this.inext);
			info.AddValue("inextp", this.inextp);
		}

		private int InternalSample()
		{
			if (++this.inext >= 56) this.inext = 1;
			if (++this.inextp >= 56) this.inextp = 1;
			int retVal = this.seedArray[this.inext] - this.seedArray[this.inextp];
			// Excluding MBIG keeps results in [0, MBIG), so Sample stays below 1.0.
			if (retVal == MBIG) retVal--;
			if (retVal < 0) retVal += MBIG;
			this.seedArray[this.inext] = retVal;
			return retVal;
		}

		protected override double Sample()
		{
			return this.InternalSample() * (1.0 / MBIG);
		}

		public override double NextDouble()
		{
			return this.Sample();
		}

		public override int Next()
		{
			return this.InternalSample();
		}

		public override int Next(int maxValue)
		{
			// Values 0 and 1 return 0 without drawing, so they don't advance the sequence.
			// Otherwise, maxValue 10 with a sample of 0.73 gives 7.
			if (maxValue == 0 || maxValue == 1)
			{
				return 0;
			}
			return (int)(this.Sample() * maxValue);
		}

		public override int Next(int minValue, int maxValue)
		{
			if (minValue == maxValue || minValue + 1 == maxValue)
			{
				return minValue;
			}
			// The long subtraction avoids overflow for wide spans such as int.MinValue to
			// int.MaxValue.
			return (int)(this.Sample() * ((long)maxValue - minValue)) + minValue;
		}
	}

	public static class RandomHelper
	{
		[ThreadStatic]
		static RandomWrapper rng;

		/// <summary>
		/// Set once per process from a generator seeded by the tick count; each new thread's
		/// generator takes the next counter value.
		/// </summary>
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

		/// <summary>
		/// Affects only threads that have not yet created their generator.
		/// </summary>
		public static void SetSeedCounter(int seed)
		{
			seedCounter = seed;
		}
	}
}
