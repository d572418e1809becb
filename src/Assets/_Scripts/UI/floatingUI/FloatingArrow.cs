/*
 * Shows an arrow at a screen point and makes it grow with a wobble for a given time, then hides it
 * on Cancel or Hide. The Tremble coroutine is started and stopped by name, which Unity allows
 * because it is started with the string overload. Show stops any running tremble first, so only
 * one runs at a time. Position updating in the base is switched off while the arrow is shown and
 * switched back on in Hide.
 */
using System.Collections;
using UnityEngine;

namespace Melvator.UI.FloatingUI
{
    public class FloatingArrow : FloatingUIBase
    {
        private const string CoroutineTremble = "Tremble";

        public UISprite Arrow = null;

        public void Show(GameObject target, Vector3 position, float time)
        {
            _posOffset.y = 0.17f;

            SetActivateUpdatePosition(false);

            base.Show(target);
            UpdateArrowPosition(position);

            gameObject.SetActive(true);

            StopCoroutine(CoroutineTremble);
            StartCoroutine(CoroutineTremble, time);
        }

        private void UpdateArrowPosition(Vector3 position)
        {
            // The point goes through the UI camera, so the position is given in screen pixels;
            // 0.17 is then added to world y.
            Vector3 pos = Melvator.UnityUtils.MainCamera.Instance.uiCamera.ScreenToWorldPoint(position);
            pos.y += _posOffset.y;
            transform.position = pos;
        }

        public IEnumerator Tremble(float time)
        {
            float interval = 0.02f;
            Vector3 beginScale = new Vector3(0.8f, 0.1f, 1);
            Vector3 endScale = new Vector3(1.6f, 2f, 1);
            float[] rangeX = new float[] { -0.02f, 0.02f, -0.04f, 0.04f };
            float[] rangeY = new float[] { 0.04f, -0.04f, 0.02f, -0.02f };
            int rangeIndex = 0;
            float currTime = 0;

            transform.localScale = beginScale;

            while (time > currTime)
            {
                Vector3 scale = transform.localScale;

                // Each step moves 10% toward endScale plus a jitter that cycles through four
                // values. The first step gives x = 0.8 + 0.08 - 0.02 = 0.86 and y = 0.1 + 0.19 +
                // 0.04 = 0.33.
                scale.x += 0.1f * (endScale.x - scale.x) + rangeX[rangeIndex];
                scale.y += 0.1f * (endScale.y - scale.y) + rangeY[rangeIndex];

                rangeIndex++;
                if (rangeIndex >= rangeX.Length)
                {
                    rangeIndex = 0;
                }

                transform.localScale = scale;
                // Time is counted in fixed 0.02 steps rather than measured, so a time of 1 gives
                // 50 steps.
                currTime += interval;

                yield return new WaitForSeconds(interval);
            }
        }

        public void Cancel()
        {
            StopCoroutine(CoroutineTremble);
            Hide();
        }

        public override void Hide()
        {
            base.Hide();

            StopCoroutine(CoroutineTremble);
            gameObject.SetActive(false);

            SetActivateUpdatePosition(true);
        }
    }
}
