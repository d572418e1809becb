using UnityEngine;

namespace Melvator.UnityUtils
{
    /// <summary>
    /// A label that types its text out, charactersPerSecond at a time (story and NPC balloons); skip shows the rest
    /// at once.
    /// </summary>
    [RequireComponent(typeof(UILabel))]
    public class ProgressLabel : MonoBehaviour
    {
        public float charactersPerSecond = 30f;

        /// <summary>
        /// Set to show the whole text at once.
        /// </summary>
        [System.NonSerialized]
        public bool skip;

        private UILabel label;
        private string text = string.Empty;
        private float shown;

        /// <summary>
        /// The whole text is shown.
        /// </summary>
        public bool IsComplete
        {
            get { return (int)this.shown >= this.text.Length; }
        }

        void Awake()
        {
            this.label = GetComponent<UILabel>();
        }

        /// <summary>
        /// Starts typing the text out.
        /// </summary>
        public void Show(string text)
        {
            if (this.label == null)
            {
                this.label = GetComponent<UILabel>();
            }

            this.text = text ?? string.Empty;
            this.skip = false;
            this.shown = 0f;
            this.label.text = string.Empty;
        }

        void Update()
        {
            if (IsComplete)
            {
                return;
            }

            if (this.skip || this.charactersPerSecond <= 0f)
            {
                this.shown = this.text.Length;
            }
            else
            {
                this.shown = Mathf.Min(this.shown + this.charactersPerSecond * Time.deltaTime, this.text.Length);
            }

            this.label.text = this.text.Substring(0, (int)this.shown);
        }
    }
}
