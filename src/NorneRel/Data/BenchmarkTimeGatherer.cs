using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace NorneRel.Data
{
	/// <summary>
	/// Times named batches of work with tagged steps; a debug build logs each batch when it ends.
	/// </summary>
	public class BenchmarkTimeGatherer
	{
		private static Dictionary<string, Stopwatch> watches = new Dictionary<string, Stopwatch>();
		private static Dictionary<string, StringBuilder> tags = new Dictionary<string, StringBuilder>();

		public static void StartBatch(string batchName)
		{
			watches[batchName] = Stopwatch.StartNew();
			tags[batchName] = new StringBuilder();
		}

		public static void TagTime(string tagName, string batchName)
		{
			if (!watches.ContainsKey(batchName))
			{
				return;
			}
			tags[batchName].Append("\n  " + tagName + ": " + watches[batchName].ElapsedMilliseconds + " ms");
		}

		/// <summary>
		/// Ends a batch; a batch that was never started or has ended already is let be.
		/// </summary>
		public static void EndBatch(string batchName)
		{
			Stopwatch watch;
			if (!watches.TryGetValue(batchName, out watch))
			{
				return;
			}
			watch.Stop();
			if (UnityEngine.Debug.isDebugBuild)
			{
				UnityEngine.Debug.Log("[Benchmark] " + batchName + ": " + watch.ElapsedMilliseconds + " ms" + tags[batchName]);
			}
			watches.Remove(batchName);
			tags.Remove(batchName);
		}
	}
}
