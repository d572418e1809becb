using UnityEngine;

namespace Melvator.UnityUtils
{
    /// <summary>
    /// Loops the renderer's texture through the frames, framesPerSecond a second (animated particles of the
    /// farm); such a renderer keeps its own material and is not batched.
    /// </summary>
    public class TextureLoop : MonoBehaviour
    {
        public Texture[] frames;
        public float framesPerSecond = 10f;

        private Renderer target;
        private float startTime;
        private int current = -1;

        void Start()
        {
            this.target = GetComponent<Renderer>();
            this.startTime = Time.time;
        }

        void Update()
        {
            if (this.target == null || this.frames == null || this.frames.Length == 0 || this.framesPerSecond <= 0f)
            {
                return;
            }

            int index = (int)((Time.time - this.startTime) * this.framesPerSecond) % this.frames.Length;
            if (index != this.current)
            {
                this.current = index;
                this.target.material.mainTexture = this.frames[index];
            }
        }
    }
}
