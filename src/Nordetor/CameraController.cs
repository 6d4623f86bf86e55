/*
 * Keeps this object on the player's position every frame while the player lives, and turns player
 * death into a camera sequence. The player transform is cached once in Start, and Start also
 * subscribes to the PlayerManager death event. On death, a coroutine blends the camera's position,
 * rotation and orthographic size toward a target transform over _animationTime seconds, shaped by
 * a curve. It then waits four seconds and runs the scene fade to its end. Only after the fade does
 * it tell PlayerManager the death sequence is complete.
 */
using Nordetor.Management;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Nordetor
{
    public class CameraController : MonoBehaviour
    {
        /// <summary>
        /// Read once in Start, so it depends on PlayerManager already exposing PlayerTransform by
        /// then.
        /// </summary>
        private Transform cachedPlayerTransform;

        [SerializeField]
        private Camera _camera;

        [Header("CameraMove")]
        [SerializeField]
        private AnimationCurve _deathAnimationCurve;
        [SerializeField]
        private Transform _deathCameraPosition;


        [SerializeField]
        private float _deathCameraScale;
        [SerializeField]
        private float _animationTime;
        
        


        void Start()
        {
            cachedPlayerTransform = GenericMonoBehaviourSingleton<PlayerManager>.Instance.PlayerTransform;
            GenericMonoBehaviourSingleton<PlayerManager>.Instance.PlayerDeathAction += SartCameraMove;
        }

        void Update()
        {
            // Once the player is dead, following stops, so the death coroutine can move the camera
            // without being overwritten.
            if (GenericMonoBehaviourSingleton<PlayerManager>.Instance.IsPlayerDead)
            {
                return;
            }
            transform.position = cachedPlayerTransform.position;
        }
        void SartCameraMove()
        {
            StartCoroutine(CameraMove());
        }


        IEnumerator CameraMove()
        {

            var time = 0f;
            var startingposition = _camera.transform.position; 
            var startingRotation = _camera.transform.rotation; 
            var startingOrthoSize = _camera.orthographicSize;
            
            
            // time is normalised progress from 0 to 1. With _animationTime 2 at 60 frames per
            // second, each frame adds about 0.0083, so the loop runs about 120 frames.
            while(time < 1f)
            {
                _camera.transform.position = Vector3.Lerp(startingposition, _deathCameraPosition.position, _deathAnimationCurve.Evaluate(time));
                _camera.transform.rotation = Quaternion.Lerp(startingRotation, _deathCameraPosition.rotation, _deathAnimationCurve.Evaluate(time));
                _camera.orthographicSize = Mathf.Lerp(startingOrthoSize, _deathCameraScale, _deathAnimationCurve.Evaluate(time));

                time += Time.deltaTime/_animationTime;
                yield return null;
            }
            // The fade is yielded, so the completion call below waits until it finishes.
            yield return new WaitForSeconds(4f);
            yield return StartCoroutine(GenericMonoBehaviourSingleton<SceneVolumeManager>.Instance.Fade());
             GenericMonoBehaviourSingleton<PlayerManager>.Instance.PlayerDeathSequenceComplete();
        }
    }
}
