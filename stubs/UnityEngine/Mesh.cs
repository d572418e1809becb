// Stand-in for UnityEngine: Mesh and MeshFilter; nothing is drawn, the members keep their values.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector2[] uv { get; set; } = new Vector2[0];
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_Mesh;

        // Reading mesh gives the filter a copy of its own, as in Unity.
        public Mesh mesh
        {
            get
            {
                if (ReferenceEquals(m_Mesh, null))
                {
                    m_Mesh = new Mesh();
                }
                return m_Mesh;
            }
            set { m_Mesh = value; }
        }

        // A placeholder's filter holds a blank mesh, where its prefab had the art.
        public Mesh sharedMesh
        {
            get
            {
                if (ReferenceEquals(m_Mesh, null) && gameObject.isPlaceholder)
                {
                    m_Mesh = new Mesh();
                }
                return m_Mesh;
            }
            set { m_Mesh = value; }
        }
    }
}
