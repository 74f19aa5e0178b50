using UnityEngine;

/// <summary>
/// Gives a particle effect the look of the cube it comes from: its texture from materials and
/// the colour of one of its particle systems from colorMaterials, by the cube's index.
/// </summary>
public class ParticleResize : MonoBehaviour
{
	public Material[] materials;
	public Material[] colorMaterials;

	public void SwitchTexture(int materialIndex)
	{
		Renderer r = GetComponent<Renderer>();
		if (r != null && materials != null && materialIndex >= 0 && materialIndex < materials.Length)
		{
			r.material = materials[materialIndex];
		}
	}

	// targetPS counts this object's particle systems, itself first.
	public void SwitchColor(int materialIndex, int targetPS)
	{
		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
		if (colorMaterials == null || materialIndex < 0 || materialIndex >= colorMaterials.Length || targetPS < 0 || targetPS >= systems.Length)
		{
			return;
		}
		Renderer r = systems[targetPS].GetComponent<Renderer>();
		if (r != null)
		{
			r.material = colorMaterials[materialIndex];
		}
	}
}
