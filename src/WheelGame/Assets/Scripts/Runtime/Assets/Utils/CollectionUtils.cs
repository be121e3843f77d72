using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SolreTec.Piggy.Utils
{
	public static class CollectionUtils
	{
		private static readonly System.Random _random = new System.Random();

		/// <summary>
		/// Randomly selects an element from the list. If the list is empty, returns null (or default value)
		/// </summary>
		public static T RandomElement<T>(this IList<T> list, bool remove = false)
		{
			if (list.Count == 0)
				return default;

			// Unity's int Range excludes the maximum, so the index is always inside the list.
			int index = Random.Range(0, list.Count);
			T value = list[index];
			if (remove)
				list.RemoveAt(index);
			return value;
		}
		
		/// <summary>
		/// Randomly selects an element from IENumerable`. If the list is empty, returns null (or default value)
		/// </summary>
		public static T RandomElement<T>(this IEnumerable<T> enumerable)
		{
			// Enumerates the sequence up to three times. A lazy or random source can yield
			// different items on each pass.
			if (!enumerable.Any())
				return default;

			var index = Random.Range(0, enumerable.Count());
			return enumerable.ElementAtOrDefault(index);
		}

		/// <summary>
		/// Randomly returns an element from sequence based on weight values (Using weightSelector)
		/// </summary>
		public static T RandomElementByWeight<T>(this IEnumerable<T> sequence, Func<T, float> weightSelector)
		{
			var itemsWeights = sequence.Select(weightedItem => new { Value = weightedItem, Weight = weightSelector(weightedItem) }).ToArray();
			var totalWeight = itemsWeights.Sum(x => x.Weight);
			// Random.value includes 1. For weights 1 and 3, a roll of 2.5 passes 1, then reaches 4
			// and picks the second item. A roll of 0 picks the first item even if its weight is 0.
			var itemWeightIndex = Random.value * totalWeight;
			float currentWeightIndex = 0;

			foreach (var item in itemsWeights) {
				currentWeightIndex += item.Weight;
				if (currentWeightIndex >= itemWeightIndex)
					return item.Value;
			}
			return default(T);
		}
		
		/// <summary>
		/// Randomly returns an element index from array based on weight values (Using weightSelector)
		/// </summary>
		public static int RandomIndexByWeight<T>(this IList<T> array, Func<int, float> weightSelector)
		{
			float totalWeight = 0;
			var count = array.Count;
			for (int i = 0; i < count; i++) {
				totalWeight += weightSelector(i);
			}
     
			// Counts down from the roll. A roll of exactly 0 returns index 0 whatever its weight
			// is.
			float itemWeightIndex = Random.value * totalWeight;
			for (int i = 0; i < count; i++) {
				itemWeightIndex -= weightSelector(i);
				if (itemWeightIndex <= 0)
					return i;
			}
			// Reached when float rounding leaves a small positive remainder, or when the list is
			// empty.
			return count - 1;
		}

		public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable)
		{
			// Null counts as empty.
			return enumerable == null || !enumerable.Any();
		}

		/// <summary>
		/// True only for the same items in the same order, compared with Equals. Two nulls match,
		/// while a null and a value do not.
		/// </summary>
		public static bool IsSameMembers<T>(this IReadOnlyList<T> first, IReadOnlyList<T> second)
		{
			if (first == null && second == null)
				return true;
			
			if (first == null || second == null)
				return false;
			
			if (first.Count != second.Count)
				return false;

			for (int i = 0; i < first.Count; i++)
			{
				if (first[i] == null && second[i] == null)
					continue;
				
				if (first[i] == null || second[i] == null)
					return false;
				
				if (!first[i].Equals(second[i]))
					return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Returns random index where probability = weight[index] / SUM(weights)
		/// </summary>
		public static int RandomIndexByWeight(this IReadOnlyList<float> weightsList)
		{
			var count = weightsList.Count;
			
			// An empty list returns 0, which is not a valid index, so callers must check the count
			// first.
			if (count == 0)
				return 0;
			
			float totalWeight = 0;
			for (int i = 0; i < count; ++i)
			{
				totalWeight += weightsList[i];
			}

			// The float Range includes both ends, so a roll of 0 returns index 0 even if its
			// weight is 0.
			float itemWeightIndex = UnityEngine.Random.Range(0f, totalWeight);
			for (int i = 0; i < count; i++) {
				itemWeightIndex -= weightsList[i];
				if (itemWeightIndex <= 0) {
					return i;
				}
			}
			return count - 1;
		}
		
		public static int RandomIndexByWeight(this IReadOnlyList<int> weightsList)
		{
			var count = weightsList.Count;
			
			if (count == 0)
				return 0;
			
			int totalWeight = 0;
			for (int i = 0; i < count; i++)
			{
				totalWeight += weightsList[i];
			}

			// Rolls from 1 to the total, so a zero-weight entry is never picked. For weights 2, 0,
			// 1, a roll of 3 leaves 1, 1, 0 and picks index 2. All-zero weights end at the last
			// index.
			int itemWeightIndex = Random.Range(1, totalWeight + 1);
			for (int i = 0; i < count; i++) {
				itemWeightIndex -= weightsList[i];
				if (itemWeightIndex <= 0)
					return i;
			}
			return count - 1;
		}
		
		/// <summary>
		/// Dumb shuffle list
		/// </summary>
		public static void Shuffle<T>(this IList<T> list)
		{
			int n = list.Count;
			while (n > 1)
			{
				n--;
				// Each slot swaps with a random slot at or below it, so every order is equally
				// likely. Uses System.Random, so seeding Unity's Random does not change it.
				int k = _random.Next(n + 1);
				(list[k], list[n]) = (list[n], list[k]);
			}
		}
	}
}
