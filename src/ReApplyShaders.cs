/*
 * In the editor only, collects child renderers on Awake, then on Start reassigns each shared
 * material's shader to what Shader.Find returns for that shader's name.
 */
using UnityEngine;

public class ReApplyShaders : MonoBehaviour
{
    public Renderer[] renderers;
    public Material[] materials;
    public string[] shaders;

    void Awake()
    {
        if (!Application.isEditor) return;
        // Get all renderers from children
        renderers = GetComponentsInChildren<Renderer>();
    }

    // Use this for initialization
    void Start()
    {
        if (!Application.isEditor) return;
        foreach (Renderer renderer in renderers)
        {
            // The public fields are overwritten for each renderer, so after Start they hold only
            // the last renderer's materials and shader names.
            materials = renderer.sharedMaterials;

            // Backup shader
            shaders = new string[materials.Length];
            for (int i = 0; i < materials.Length; ++i)
            {
                shaders[i] = materials[i].shader.name;
            }

            for (int i = 0; i < materials.Length; ++i)
            {
                // Overwrite using same shader
                materials[i].shader = Shader.Find(shaders[i]);
            }
        }
    }
}
