/*
 * Fades the image to and from darkness by animating postExposure on the ColorAdjustments override
 * of the sibling Volume's profile. At awake it sets exposure to the black level and starts UnFade,
 * which raises it to 0 over _FadeOutTime. Fade lowers it back over _FadeInTime. Callers run Fade
 * as a coroutine themselves, and each fade ends by writing its exact target value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace Nordetor.Management
{
    public class SceneVolumeManager : GenericMonoBehaviourSingleton<SceneVolumeManager>
    {
        [Header("Black Level")]
        [SerializeField] float _BlackLevel = -10f;

        [Header("Fade Time")]
        [SerializeField] float _FadeInTime = 1f;
        [SerializeField] float _FadeOutTime = 1f;

        private ColorAdjustments colorAdjustments;
        protected override void OnSingletonAwake()
        {
            base.OnSingletonAwake();

            // Get reference to Color Adjust
            VolumeProfile volumeProfile = GetComponent<Volume>()?.profile;
            // Throws when the profile has no ColorAdjustments override, since both fades depend on
            // it.
            if (!volumeProfile.TryGet(out colorAdjustments)) throw new System.NullReferenceException(nameof(colorAdjustments));

            // set postExposure to BlackLevel
            colorAdjustments.postExposure.Override(_BlackLevel);

            StartCoroutine(UnFade());
        }

        public IEnumerator Fade()
        {
            float time = 0f;
            // A zero fade time skips the loop and goes straight to the final value.
            while (time < _FadeInTime)
            {
                time += Time.deltaTime;
                // A black level of -10 over 1 s gives -5 at 0.5 s; Lerp clamps t, so overshooting
                // the time has no effect.
                float value = Mathf.Lerp(0f, _BlackLevel, time / _FadeInTime);
                colorAdjustments.postExposure.Override(value);
                yield return null;
            }
            colorAdjustments.postExposure.Override(_BlackLevel);
        }
        public IEnumerator UnFade()
        {
            float time = 0f;
            while (time < _FadeOutTime)
            {
                time += Time.deltaTime;
                float value = Mathf.Lerp(_BlackLevel, 0f, time / _FadeOutTime);
                colorAdjustments.postExposure.Override(value);
                yield return new WaitForSeconds(0f);
            }
            colorAdjustments.postExposure.Override(0f);
        }
    }
}
