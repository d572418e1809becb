using System;
using System.Collections.Generic;

namespace Melvator.Util
{
    /// <summary>
    /// Compares objects by a list of their fields, the first field first: the next field breaks a tie of the one before.
    /// </summary>
    public interface ICompareHelper<T> : IComparer<T>
    {
    }

    /// <summary>
    /// Builds an ICompareHelper: AddField adds the next field to compare by, in ascending order of its default comparer.
    /// </summary>
    public class CompareHelper<T> : ICompareHelper<T>
    {
        private readonly List<Func<T, T, int>> fields = new List<Func<T, T, int>>();

        public CompareHelper<T> AddField<TField>(Func<T, TField> selector)
        {
            Comparer<TField> comparer = Comparer<TField>.Default;
            this.fields.Add((x, y) => comparer.Compare(selector(x), selector(y)));
            return this;
        }

        public int Compare(T x, T y)
        {
            for (int i = 0; i < this.fields.Count; i++)
            {
                int result = this.fields[i](x, y);
                if (result != 0)
                {
                    return result;
                }
            }
            return 0;
        }
    }
}
