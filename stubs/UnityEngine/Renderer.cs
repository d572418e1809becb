// Stand-in for UnityEngine: Renderer and its kinds. Nothing is drawn; the members keep their values.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];

        public bool enabled { get; set; } = true;

        // The first material; reading it gives the renderer a copy of its own, as in Unity. A placeholder's renderer
        // holds a blank one, as the art it stands in for would have.
        public Material material
        {
            get
            {
                if (ReferenceEquals(sharedMaterial, null))
                {
                    return null;
                }
                if (!m_Materials[0].isInstance)
                {
                    m_Materials[0] = new Material(m_Materials[0]) { isInstance = true };
                }
                return m_Materials[0];
            }
        }

        public Material sharedMaterial
        {
            get
            {
                // A placeholder's renderer holds a blank material, where its prefab had the art.
                if (m_Materials.Length == 0 && gameObject.isPlaceholder)
                {
                    m_Materials = new[] { new Material() };
                }
                return m_Materials.Length == 0 ? null : m_Materials[0];
            }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    if (!ReferenceEquals(m_Materials[i], null) && !m_Materials[i].isInstance)
                    {
                        m_Materials[i] = new Material(m_Materials[i]) { isInstance = true };
                    }
                }
                return (Material[])m_Materials.Clone();
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }
}
