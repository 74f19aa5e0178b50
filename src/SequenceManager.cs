using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// The scripted first levels, from the app file SequenceData.json: which screen parts (a scene's
/// asset, by object name) are held back or shown up to a level, where a returning player starts,
/// and the camera pans of the map.
/// </summary>
public class SequenceManager
{
	private const string SEQUENCE_FILE = "SequenceData.json";

	/// <summary>
	/// Asset of Scene (any of its assets when empty) is shown (Display) or held back while the
	/// furthest level is at most UntilLevel.
	/// </summary>
	public class AssetSequence
	{
		public string Scene;
		public string Asset;
		public int UntilLevel;
		public bool Display;
	}

	public class ComebackSequence
	{
		public int LevelId;
		public ComebackSequenceTo To;
	}

	private class SequenceFile
	{
		public List<AssetSequence> Assets = new List<AssetSequence>();
		public List<ComebackSequence> Comebacks = new List<ComebackSequence>();
		public List<PanCameraSequenceData> CameraSequences = new List<PanCameraSequenceData>();
	}

	private static SequenceFile data = new SequenceFile();

	public static void Init()
	{
		string text = FileManager.LoadAppFile(SEQUENCE_FILE);
		data = string.IsNullOrEmpty(text) ? null : JsonReader.Deserialize<SequenceFile>(text);
		if (data == null)
		{
			Debug.LogWarning("SequenceManager: " + SEQUENCE_FILE + " not read, no sequences");
			data = new SequenceFile();
		}
	}

	/// <summary>
	/// True when the sequence decides this asset's showing at this level.
	/// </summary>
	public static bool IsAssetShouldPlayFromSequenceEvent(Transform asset, string sceneName, int levelId)
	{
		return findAssetSequence(asset, sceneName, levelId) != null;
	}

	/// <summary>
	/// Whether the sequence shows the asset at this level; an asset it does not hold is shown.
	/// </summary>
	public static bool IsAssetShouldDisplay(Transform asset, string sceneName, int levelId)
	{
		AssetSequence sequence = findAssetSequence(asset, sceneName, levelId);
		return sequence == null || sequence.Display;
	}

	/// <summary>
	/// Shows or hides the asset as the sequence says at this level.
	/// </summary>
	public static void SetDisplayForAsset(Transform asset, string sceneName, int levelId)
	{
		asset.gameObject.SetActive(IsAssetShouldDisplay(asset, sceneName, levelId));
	}

	public static void ForceHideAsset(Transform asset, string sceneName, int levelId)
	{
		asset.gameObject.SetActive(false);
	}

	/// <summary>
	/// The pan for reaching this level, or null.
	/// </summary>
	public static PanCameraSequenceData GetCameraSequence(int levelId)
	{
		foreach (PanCameraSequenceData sequence in data.CameraSequences)
		{
			if (sequence.LevelId == levelId)
			{
				return sequence;
			}
		}
		return null;
	}

	public static ComebackSequenceTo GetSceneToLoadWhenComeback(int lastUnlockedLevelId)
	{
		foreach (ComebackSequence sequence in data.Comebacks)
		{
			if (sequence.LevelId == lastUnlockedLevelId)
			{
				return sequence.To;
			}
		}
		return ComebackSequenceTo.None;
	}

	private static AssetSequence findAssetSequence(Transform asset, string sceneName, int levelId)
	{
		foreach (AssetSequence sequence in data.Assets)
		{
			if (sequence.Scene == sceneName && (string.IsNullOrEmpty(sequence.Asset) || sequence.Asset == asset.name)
				&& levelId <= sequence.UntilLevel)
			{
				return sequence;
			}
		}
		return null;
	}
}
