using System;
using System.Collections.Generic;
using System.Linq;
using Melvator.Util;
using Melvator.Schema;

namespace Melvator.Helper
{
    /// <summary>
    /// Roulette-wheel selection over weighted keys. Keys may repeat, and each entry adds its own
    /// weight.
    /// </summary>
    public class WeightedSelector<T>
    {
        private List<KeyValuePair<T, int>> _weightDict; // DICTIONARY KEY TYPE IS NOT INT!
        private Random _random;

        private UserSchema user;

        /// <summary>
        /// Uses the shared RandomHelper. The user constructor leaves _random unset and draws
        /// through user.RandomNext.
        /// </summary>
        public WeightedSelector()
        {
            _weightDict = new List<KeyValuePair<T, int>>();
            _random = RandomHelper.Instance;
        }

        public WeightedSelector(UserSchema user)
        {
            _weightDict = new List<KeyValuePair<T, int>>();
            this.user = user;
        }

        /// <summary>
        /// Adds weighted item to the selection pool.
        /// </summary>
        /// <param name="item">The event item.</param>
        /// <param name="weight">Event probability weight. The higher this number the higher chance of the event to occur.</param>
        public void Add(T item, int weight)
        {
            var keyValuePair = new KeyValuePair<T, int>(item, weight);
            _weightDict.Add(keyValuePair);
        }

        /// <summary>
        /// Gets the count of the possible selections in the pool.
        /// </summary>
        /// <returns>Returns integer that is count of items. If the selector is brokien, it returns -1</returns>
        public int GetCount()
        {
            if (_weightDict == null)
            {
                return -1;
            }

            return _weightDict.Count;
        }

        /// <summary>
        /// Performs internal sum of weights to determine the drop index.
        /// </summary>
        /// <returns>The sum of weights.</returns>
        private int CalcWeightSum()
        {
            int sum = 0;

            foreach (KeyValuePair<T, int> valuePair in _weightDict)
            {
                sum += valuePair.Value;
            }
            return sum;
        }

        /// <summary>
        /// Selects an event based on their weights relative to each other using fitness algorithm.
        /// </summary>
        /// <returns>Returns an select, based on their weights relative to other items in the whole pool.</returns>
        public T Select()
        {
            // Draws 1..sum and returns the first key whose running sum reaches it. A:50, B:30,
            // C:20 maps 1–50 to A, 51–80 to B and 81–100 to C. With a sum of 1 or less the draw is
            // 1. An empty pool returns default(T).
            int selectMax = CalcWeightSum();
            int selectSum = 0;
            int selectedVal = 1;
            
            // create random number 
            if (selectMax > 1)
            {
                selectedVal = user != null ? user.RandomNext(1, selectMax + 1) : _random.Next(1, selectMax + 1);
            }

            // For newer clients, entries are reordered so the result does not depend on Add order.
            // Older clients keep insertion order, so changing this changes their results.
            if (user != null && user.ClientVersion > 11314)
            {
                // String order, so key 10 sorts before key 2. The list is replaced, so later calls
                // also see it sorted.
                _weightDict = _weightDict.OrderBy((x) => x.Key.ToString() + x.Value.ToString()).ToList();
            }

            foreach (KeyValuePair<T, int> valuePair in _weightDict)
            {
                selectSum += valuePair.Value;

                // check if random number is less than the sum of weights
                if (selectedVal <= selectSum)
                {
                    return valuePair.Key;
                }
            }

            return default(T);
        }

        /// <summary>
        /// Repeats by given count and Selects an event based on their weights relative to each other using fitness algorithm.
        /// </summary>
        /// <returns>Returns an select, based on their weights relative to other items in the whole pool.</returns>
        public List<T> SelectMultiple(int count)
        {
            if (count <= 0)
            {
                return null;
            }

            int selectMax = CalcWeightSum();
            if (selectMax <= 1)
            {
                // Raised so at least one draw is made.
                selectMax = 2;
            }
            List<T> result = new List<T>();
            for (int i = 0; i < count; ++i)
            {
                int selectSum = 0;
                int selectedVal = 1;

                // create random number 
                if (selectMax > 1)
                {
                    selectedVal = user != null ? user.RandomNext(1, selectMax + 1) : _random.Next(1, selectMax + 1);
                }

                foreach (KeyValuePair<T, int> valuePair in _weightDict)
                {
                    if (result.Contains(valuePair.Key))
                    {
                        continue;
                    }

                    selectSum += valuePair.Value;

                    // check if random number is less than the sum of weights
                    if (selectedVal <= selectSum)
                    {
                        selectMax -= valuePair.Value;
                        result.Add(valuePair.Key);
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Removes only the first entry with a matching key.
        /// </summary>
        public void Remove(T item)
        {
            KeyValuePair<T, int> removeItem = new KeyValuePair<T, int>();
            foreach (KeyValuePair<T, int> valuePair in _weightDict)
            {
                if (valuePair.Key.Equals(item))
                {
                    removeItem = valuePair;
                    break;
                }
            }

            if (_weightDict.Contains(removeItem))
            {
                _weightDict.Remove(removeItem);
            }            
        }
    }
}
