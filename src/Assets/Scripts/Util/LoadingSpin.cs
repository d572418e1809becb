using UnityEngine;

namespace Melvator.Util
{
    /// <summary>
    /// The spinning icon shown while a list waits for the server: it turns degreesPerSecond a second while active.
    /// </summary>
    public class LoadingSpin : MonoBehaviour
    {
        public float degreesPerSecond = -360f;

        private float angle;

        void OnEnable()
        {
            this.angle = 0f;
            transform.localEulerAngles = Vector3.zero;
        }

        void Update()
        {
            this.angle = (this.angle + this.degreesPerSecond * Time.deltaTime) % 360f;
            transform.localEulerAngles = new Vector3(0f, 0f, this.angle);
        }
    }
}
