namespace NorneRel.AssetBundle
{
	using System.Collections.Generic;
	
	/// <summary>
	/// Progress node that can have several parents and children. Its progress averages its own
	/// value with its children's. Completion waits for its own completion plus one per child.
	/// </summary>
	public class ChainedProgress
	{
		public event LoadAssetBundleProgressDelegate loadAssetBundleProgressEvent;
		public event LoadAssetBundleCompleteDelegate loadAssetBundleCompleteEvent;
		
		// Hold Parents of this Progress instance, maybe an instance would be in multiple parents.
		private List<ChainedProgress> parentProgress;
		
		// Hold Children of this Progress instance
		// A dictionary for Child ChainedProgress instance to Child ChainedProgress load status
		private Dictionary<ChainedProgress, ChildStatus> childProgress;
		
		// Counts completions until completeProgressCount exceeds childProgress.Count
		// Then call self's complete event
		// All children are asynchronous, need to wait till all done. 
		private int completeProgressCount; 
		
		private float currentProgress;
		
		// Result of Asset Load, string.Empty for no error, otherwise return error info
		private ILoadResult result;
		
		public ChainedProgress()
		{
			parentProgress = new List<ChainedProgress>();
			childProgress = new Dictionary<ChainedProgress, ChildStatus>();
			
			// Counts as a failure with no message until this node's own completion is reported.
			result = new ChildStatus() { IsSuccess = false, ErrorMessage = string.Empty };
			
			currentProgress = 0;
			completeProgressCount = 0;
		}
		
		public void AddChild(ChainedProgress childChainProgress)
		{
			if (childChainProgress != null && !childProgress.ContainsKey(childChainProgress))
			{
				// Records the child's progress at the moment it is attached, so the average is
				// right before the child reports again.
				childProgress.Add(childChainProgress, new ChildStatus() {IsSuccess = false, ErrorMessage = string.Empty, Progress = childChainProgress.GetTotalProgress() });
				
				// Add itself in child ChainedProgress parent List
				childChainProgress.parentProgress.Add(this);
			}
		}
		
		public void AddParent(ChainedProgress childChainProgress)
		{
			if (childChainProgress != null)
			{
				// This instance becomes a child of the one passed in.
				childChainProgress.AddChild(this);
			}
		}
		
		// Update and send self load asset progress info to all parent for progress calculation
		// Then send total progress to delegate callback function
		public void TriggerLoadAssetBundleProgressEvent(float progress)
		{
			currentProgress = progress;
			
			UpdateParentProgress();
			
			if (loadAssetBundleProgressEvent != null)
			{
				loadAssetBundleProgressEvent(GetTotalProgress());
			}
		}
		
		// Check whether all children event finished and send total load status to all parent
		public void TriggerLoadAssetBundleCompleteEvent(ILoadResult result)
		{
			this.result = result;
			
			completeProgressCount++;
			// A failed result completes at once, without waiting for children. Completions that
			// arrive later still add to the count, but do not raise the event again.
			if (completeProgressCount > childProgress.Count || !result.IsSuccess)
			{
				if (loadAssetBundleCompleteEvent != null)
				{					
					loadAssetBundleCompleteEvent(GetTotalSuccess());
				}
				
				UpdateParentSuccess();
			}
		}
		
		// Progress calculation
		private float GetTotalProgress()
		{
			float total = 0;
			foreach (KeyValuePair<ChainedProgress, ChildStatus> pair in childProgress)
			{
				total += pair.Value.Progress;
			}
			
			total += currentProgress;
			
			// The +1 is this node's own share. Example: children at 1.0 and 0.5 with own progress
			// 0 give 1.5 / 3 = 0.5.
			total /= (childProgress.Count + 1);
			
			return total;
		}
		
		// Success status calculation
		private ILoadResult GetTotalSuccess()
		{
			// Starts from this node's own result. Child failures are ANDed in, and child messages
			// are appended after its own, comma-separated.
			ChildStatus totalResult = new ChildStatus();
			totalResult.IsSuccess = result.IsSuccess;
			totalResult.ErrorMessage = result.ErrorMessage;
			
			foreach (KeyValuePair<ChainedProgress, ChildStatus> pair in childProgress)
			{
				totalResult.IsSuccess = totalResult.IsSuccess && pair.Value.IsSuccess;
				if (!string.IsNullOrEmpty(pair.Value.ErrorMessage))
				{
					if (string.IsNullOrEmpty(totalResult.ErrorMessage))
					{
						totalResult.ErrorMessage = pair.Value.ErrorMessage;
					}
					else
					{
						totalResult.ErrorMessage = string.Format("{0},{1}", totalResult.ErrorMessage, pair.Value.ErrorMessage);
					}
				}
			}
			
			return totalResult;
		}
		
		// Update all parent progress info
		private void UpdateParentProgress()
		{
			float thisTotalProgress = GetTotalProgress();
			// Propagation recurses up through every parent, so the links must not form a cycle.
			for (int i = 0; i < parentProgress.Count; ++i)
			{
				parentProgress[i].UpdateChildProgress(this, thisTotalProgress);
			}
		}
		
		// Update all parent when self load asset complete
		private void UpdateParentSuccess()
		{
			for (int i = 0; i < parentProgress.Count; ++i)
			{
				parentProgress[i].UpdateChildComplete(this, GetTotalSuccess());
			}
		}
		
		// Update child ChainProgress progress info
		private void UpdateChildProgress(ChainedProgress fromProgress, float progress)
		{
			// Only update if it is child ChainedProgress
			if (childProgress.ContainsKey(fromProgress))
			{
				childProgress[fromProgress].Progress = progress;
				
				UpdateParentProgress();
				
				// The total moved with the child, so its listeners hear of it as with its own.
				if (loadAssetBundleProgressEvent != null)
				{
					loadAssetBundleProgressEvent(GetTotalProgress());
				}
			}
		}
		
		// Update child ChainProgress progress info and check whether all children event finished
		private void UpdateChildComplete(ChainedProgress fromProgress, ILoadResult loadResult)
		{
			// Reports from nodes that are not children of this one are ignored.
			if (childProgress.ContainsKey(fromProgress))
			{
				completeProgressCount++;
				
				childProgress[fromProgress].ErrorMessage = loadResult.ErrorMessage;
				childProgress[fromProgress].IsSuccess = loadResult.IsSuccess;
				
				// Child completions share the counter with this node's own completion. So the
				// event fires only after all children and this node have finished, in any order.
				if (completeProgressCount > childProgress.Count && result.IsSuccess)
				{
					if (loadAssetBundleCompleteEvent != null)
					{
						loadAssetBundleCompleteEvent(GetTotalSuccess());
					}
					
					UpdateParentSuccess();
				}
			}
		}
		
		// Child status
		private class ChildStatus : ILoadResult
		{
		    public bool IsSuccess
		    {
				get;
				set;
			}
		
		    public string ErrorMessage
		    {
				get;
				set;
			}
			
			public float Progress
			{
				get;
				set;
			}
		}
	}
}
