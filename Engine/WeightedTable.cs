/*
 * Keeps a list of items whose weights are read through a selector, and maps an integer draw in [0,
 * Sum) to the item whose cumulative weight range covers it. Sum and the odds are recomputed from
 * the current items on each call, so adding or removing items takes effect at once.
 * WildBurstSlotFeature draws Random.Next(Sum) and passes the result to Select.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public class WeightedTable<T>
    {
        /// <summary>
        /// A null selector throws, and a null collection gives an empty table. The items are copied
        /// into a new list, so later changes to the source collection do not reach the table.
        /// </summary>
        public WeightedTable(Func<T, int> weightSelector, IEnumerable<T> collection)
        {
            if (weightSelector == null)
            {
                throw new ArgumentNullException("weightSelector must not be null");
            }

            WeightSelector = weightSelector;
            if (collection == null)
            {
                Items = new List<T>();
            }
            else
            {
                Items = collection.ToList();
            }
        }

        public WeightedTable(Func<T, int> weightSelector) : this(weightSelector, null)
        {
        }

        private List<T> Items { get; set; }

        private Func<T, int> WeightSelector { get; set; }

        /// <summary>
        /// Recomputed on each read by walking every item; an empty table sums to 0.
        /// </summary>
        public int Sum
        {
            get
            {
                int sum = 0;
                foreach (var item in Items)
                {
                    sum += WeightSelector(item);
                }

                return sum;
            }
        }

        public void Add(T item)
        {
            Items.Add(item);
        }

        public void Add(IEnumerable<T> items)
        {
            Items.AddRange(items);
        }

        public bool Remove(T item)
        {
            return Items.Remove(item);
        }

        /// <summary>
        /// Items own consecutive ranges: weights 2, 5 and 3 cover 0–1, 2–6 and 7–9, so a draw of 6
        /// selects the second item. A draw at or above Sum returns default(T), which is null for
        /// classes.
        /// </summary>
        public T Select(int weight)
        {
            int currentOffset = 0;
            int currentWeight = 0;

            for (int i = 0; i < Items.Count; ++i)
            {
                currentWeight = WeightSelector(Items[i]);

                if (weight < (currentOffset + currentWeight))
                {
                    return Items[i];
                }

                currentOffset += currentWeight;
            }

            return default(T);
        }

        /// <summary>
        /// The share of Sum held by the matching items: matching weights of 2 and 3 out of 10 give
        /// 0.5. An empty or all-zero table gives 0 divided by 0, which is NaN.
        /// </summary>
        public double CalculateOdds(Predicate<T> itemSelector)
        {
            int favorableOutcomes = 0;
            foreach (var item in Items)
            {
                if (itemSelector(item))
                {
                    favorableOutcomes += WeightSelector(item);
                }
            }

            return (double)favorableOutcomes / Sum;
        }

        /// <summary>
        /// Shares the selector and copies the item list, so adding or removing items on the copy
        /// leaves this table unchanged. The items themselves are shared.
        /// </summary>
        public WeightedTable<T> Copy()
        {
            return new WeightedTable<T>(WeightSelector, Items);
        }
    }
}
