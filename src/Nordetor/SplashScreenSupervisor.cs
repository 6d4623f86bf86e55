/*
 * Plays a fade-and-scale intro on a canvas, then loads the configured scene.
 */
using System.Collections;

using UnityEngine;

using UnityEngine.SceneManagement;

namespace Nordetor
{
    public class SplashScreenSupervisor : MonoBehaviour
    {
        [SerializeField] private string _sceneName;

		#region References
        [Header("References")]
        [SerializeField] private CanvasGroup _canvasGroup;

        [SerializeField] private RectTransform _rectTransform;
		#endregion

		#region Animation
        [Header("animation")]
        [SerializeField] private float _animationTime;

        [SerializeField] private AnimationCurve _fadeAnimation;

        [SerializeField] private AnimationCurve _scaleAnimation;
		#endregion

        #region Monobehaviors
        void Start()
        {
            StartCoroutine(FadeAnimation());
        }
        #endregion

        #region Animation
        /// <summary>
        /// time is normalised progress from 0 to 1 over _animationTime seconds: with _animationTime
        /// 2 at 60 frames per second, it gains about 0.0083 per frame and the loop runs for roughly
        /// 120 frames.
        /// </summary>
        private IEnumerator FadeAnimation()
        {
            float time = 0f;

            while(time < 1f)
            {
                // -- do animations
                _canvasGroup.alpha = _fadeAnimation.Evaluate(time);
                // The scale curve adds to a base of one, so a curve value of 0 means normal size
                // and 0.5 means 150%.
                _rectTransform.localScale = Vector3.one + (Vector3.one * _scaleAnimation.Evaluate(time));

                time += Time.deltaTime / _animationTime;
                yield return null;
            }

            // after animation then jump to lobby
            SceneManager.LoadScene(_sceneName);
        }
		#endregion
    }
}
