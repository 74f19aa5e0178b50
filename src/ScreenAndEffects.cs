using UnityEngine;

public enum ASPECT_RATIO
{
	RATIO4_3,
	RATIO3_2,
	RATIO10_7,
	RATIO16_10,
	RATIO5_3,
	RATIO16_9
}

/// <summary>
/// Keeps a renderer's material while another one is shown in its place.
/// </summary>
public class CaptureMaterial : MonoBehaviour
{
	public Material TempMaterial;
}
