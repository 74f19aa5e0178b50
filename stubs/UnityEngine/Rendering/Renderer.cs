// Stand-in for UnityEngine.Renderer: draws nothing; keeps whether it is enabled and its material.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private bool m_Enabled = true;
		private Material m_Material;
		private bool ownMaterial;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_Material; }
		}

		public Material[] sharedMaterials
		{
			get { return m_Material == null ? new Material[0] : new Material[] { m_Material }; }
		}

		// Reading gives this renderer its own copy of the shared material, as in Unity.
		public Material material
		{
			get
			{
				if (!ownMaterial)
				{
					m_Material = m_Material == null ? new Material() : new Material(m_Material);
					m_Material.name = m_Material.name + " (Instance)";
					ownMaterial = true;
				}
				return m_Material;
			}
			set
			{
				m_Material = value;
				ownMaterial = false;
			}
		}
	}
}
