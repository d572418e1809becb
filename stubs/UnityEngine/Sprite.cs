// Stand-in for UnityEngine: Sprite (with its Bounds), Font and TextMesh; nothing is drawn, the members keep their values.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Rect m_Rect;
        private Vector2 m_Pivot;

        internal Sprite()
        {
        }

        // 100 pixels to a unit, as Unity's default.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { name = ReferenceEquals(texture, null) ? "" : texture.name, m_Rect = rect, m_Pivot = pivot };
        }

        // The sprite's extent in world units around its pivot.
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(m_Rect.width / 100f, m_Rect.height / 100f, 0f);
                Vector3 center = new Vector3((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center
        {
            get { return m_Center; }
        }

        public Vector3 size
        {
            get { return m_Extents * 2f; }
        }
    }

    public sealed class Font : Object
    {
        internal Font()
        {
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
    }
}
