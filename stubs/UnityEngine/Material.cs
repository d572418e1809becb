// Stand-in for UnityEngine: Material and Shader; nothing is drawn, the members keep their values.
namespace UnityEngine
{
    public class Material : Object
    {
        internal bool isInstance;

        internal Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = ReferenceEquals(shader, null) ? "" : shader.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            renderQueue = source.renderQueue;
            name = source.name;
        }

        public Shader shader { get; set; }

        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        public Texture mainTexture { get; set; }

        public int renderQueue { get; set; } = 2000;

        // Only "_Color" (the main color) is kept; other properties have no use without a renderer.
        public void SetColor(string name, Color value)
        {
            if (name == "_Color")
            {
                color = value;
            }
        }
    }

    public sealed class Shader : Object
    {
        internal Shader()
        {
        }

        // Every shader "exists": a blank one of that name.
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }
}
