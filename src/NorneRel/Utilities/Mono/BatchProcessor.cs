using System;
using System.Collections.Generic;

namespace NorneRel.Utilities.Mono
{
	/// <summary>
	/// A queue of items sent in batches: the batch taken last stays queued until RemoveLastBatch says
	/// it was delivered, so a failed send is sent again with what was added meanwhile.
	/// </summary>
	public class BatchProcessor<T> : IDisposable
	{
		private List<T> items = new List<T>();
		private int lastBatchCount;

		public int TotalCount
		{
			get { return items.Count; }
		}

		public void Add(T[] newItems)
		{
			if (newItems != null)
			{
				items.AddRange(newItems);
			}
		}

		/// <summary>
		/// The oldest count items, still queued. With markAsBatch they become the batch that
		/// RemoveLastBatch takes away; without, this only looks.
		/// </summary>
		public T[] GetNextBatch(int count, bool markAsBatch)
		{
			int size = Math.Min(count, items.Count);
			if (markAsBatch)
			{
				lastBatchCount = size;
			}
			return items.GetRange(0, size).ToArray();
		}

		public void RemoveLastBatch()
		{
			items.RemoveRange(0, Math.Min(lastBatchCount, items.Count));
			lastBatchCount = 0;
		}

		/// <summary>
		/// Drops the queued items that match; no batch is pending after it.
		/// </summary>
		public void RemoveWhere(Predicate<T> match)
		{
			items.RemoveAll(match);
			lastBatchCount = 0;
		}

		public void RemoveAll()
		{
			items.Clear();
			lastBatchCount = 0;
		}

		public void Dispose()
		{
			RemoveAll();
		}
	}
}
