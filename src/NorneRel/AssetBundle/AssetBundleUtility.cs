namespace NorneRel.AssetBundle
{
	using UnityEngine;
	using System.IO;
	using System;

	/// <summary>
	/// Utility for getting local paths to the assets with specific variants applied.
	/// ie. Face.unity3d may turn into Face.high.unity3d
	/// </summary>
	public class AssetBundleUtility 
	{
		/// <summary>
		/// Get Current Platform Name
		/// </summary>
		/// <returns>Platform Name to download AssetBundle</returns>
		public static string GetPlatformName()
		{
			return GetPlatformForAssetBundles(Application.platform);
		}
		
		/// <summary>
		/// Cached after the first successful read. While the resource is missing the value stays
		/// null, so every call loads it again.
		/// </summary>
		private static string BuildNumber = null;
		public static string GetBuildNumber() {
            if (BuildNumber == null) {
			    TextAsset targetFile = Resources.Load("BuildNumber") as TextAsset;
                BuildNumber = targetFile == null ? null : targetFile.text.Trim();
                // Debug builds append "d", e.g. "120" becomes "120d", so debug and release builds
                // resolve to different remote folders.
                if (BuildNumber != null && Debug.isDebugBuild) {
                    BuildNumber = string.Format("{0}d", BuildNumber);
                }
            }
			return BuildNumber;
		}
		
		private static string DeveloperAddress;
		public static string GetDeveloperAddress() {
            // Cached the same way as the build number: a missing resource is looked up again on
            // each call.
            if (DeveloperAddress == null) {
                TextAsset targetFile = Resources.Load("DeveloperAddress") as TextAsset;
                DeveloperAddress = targetFile == null ? null : targetFile.text.Trim();
            }
			return DeveloperAddress;
		}
		
		/// <summary>
		/// Get AssetBundle file path in streaming asset directory.
		/// </summary>
		/// <param name="assetBundleName">AssetBundle name</param>
		/// <returns>AssetBundle file path</returns>
		public static string GetAssetLocalPath(string assetBundleName)
		{
			// Example: "<streamingAssetsPath>/AssetBundles/google/face".
			return string.Format("{0}/{1}/{2}/{3}", Application.streamingAssetsPath, "AssetBundles", GetPlatformName(), assetBundleName);
		}
		
		/// <summary>
		/// Check AssetBundle in streaming asset directory.
		/// </summary>
		/// <param name="assetBundleName">AssetBundle name</param>
		/// <returns>Whether or not AssetBundle in streaming asset directory</returns>
		public static bool CheckAssetBundleExist(string assetBundleName)
		{
			string streamAssetPath = GetAssetLocalPath(assetBundleName);
			// On Android, streaming assets are packed inside the APK, where File.Exists cannot see
			// them, so a WWW request probes the path instead.
			if (Application.platform == RuntimePlatform.Android) //it can't check file use System.IO.
			{
				WWW www = new WWW(streamAssetPath);
				while (!www.isDone) ;
                return string.IsNullOrEmpty(www.error);
			}
			else
			{
				return File.Exists(streamAssetPath);
			}
		}
		
		/// <summary>
		/// Converts a RuntimePlatform enum to a string.
		/// </summary>
		/// <param name="platform">The Unity runtime platform</param>
		/// <returns>Return string representing the platform</returns>
		private static string GetPlatformForAssetBundles(RuntimePlatform platform)
		{
			// Platforms not listed return null. string.Format renders null as empty, so paths and
			// URLs built from it get an empty platform segment.
			switch (platform)
			{
				case RuntimePlatform.Android:
			        return "google";
			    case RuntimePlatform.IPhonePlayer:
			        return "ios";
			    case RuntimePlatform.WebGLPlayer:
			        return "webgl";
			    case RuntimePlatform.OSXWebPlayer:
			    case RuntimePlatform.WindowsWebPlayer:
			        return "webplayer";
			    case RuntimePlatform.WindowsPlayer:
			        return "windows";
			    case RuntimePlatform.OSXPlayer:
			        return "osx";
			    default:
			        return null;
			}
		}
		
		/// <summary>
		/// Gets the appropriate variant for the given asset bundle.
		/// Based on the currently active variants in the asset bundle system.
		/// 
		/// Returns the original assetBundleName if no matching variant was found.
		/// </summary>
		/// <param name="assetBundleManifest">Asset Bundle Manifest contains Asset Bundle names information</param>
		/// <param name="activeVariants">Available variants</param>
		/// <param name="assetBundleName">The asset bundle name to check</param>
		/// <returns>Appropriate variant based on given AssetBundle name</returns>
		public static string GetActiveVariantName(AssetBundleManifest assetBundleManifest, string[] activeVariants, string assetBundleName)
		{
			// Candidates match on the text before the first dot. The candidate whose variant comes
			// earliest in activeVariants wins, and ties keep the first one listed. Example:
			// activeVariants {"hd","sd"} with face.sd and face.hd in the manifest picks face.hd.
			string[] assetBundleNames = assetBundleManifest.GetAllAssetBundlesWithVariant();
			string[] assetBundleNameSplit = assetBundleName.Split('.');
		
			int bestFit = int.MaxValue;
			int bestFitIndex = -1;
			
			for (int i = 0; i < assetBundleNames.Length; ++i)
			{
				// Compare the base name without the variant
				string[] curSplit = assetBundleNames[i].Split('.');
				if (curSplit[0] != assetBundleNameSplit[0])
				{
					continue;
				}
		
				// The variant is the second dot-separated segment of the manifest name.
				int found = Array.IndexOf(activeVariants, curSplit[1]);
		
				// If there is no active variant found. We still want to use the first
				// If there are multiple matches, take the first one.
				if (found == -1)
				{
					// An unlisted variant still beats the initial int.MaxValue. The first such
					// candidate is therefore used when no active variant matches.
					found = int.MaxValue - 1;
				}
				
				if (found < bestFit)
				{
					bestFit = found;
					bestFitIndex = i;
				}
			}
		
			if (bestFit == int.MaxValue - 1)
			{
				Debug.LogWarning("Ambigious asset bundle variant chosen because there was no matching active variant: " + assetBundleNames[bestFitIndex] );
			}
			
			if (bestFitIndex != -1)
			{
				return assetBundleNames[bestFitIndex];
			}
			else
			{ 
				// With no candidate of the same base name, the name passed in is returned
				// unchanged.
				return assetBundleName;
			}
		}
	}
}
