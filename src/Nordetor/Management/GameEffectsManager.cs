/*
 * Singleton front end for hit feedback. At awake it indexes the inspector hit-reaction blocks by
 * hit type and by physics material name. PlayHitReatcion picks the entry for the struck collider's
 * material, or the block's first entry, and plays its sound and visual effect at the hit point.
 * Visual effects and decals are drawn from the pooling manager's VFX and Decal pools. It also
 * animates a renderer's float property along a curve, one run per PropertyValue, and forwards
 * haptic impulses, single or sampled from a curve, to subscribers of
 * PlayAmbientHapticClientAction.
 */
using Nordetor;
using Nordetor.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;

namespace Nordetor.Management
{
    public class GameEffectsManager : GenericMonoBehaviourSingleton<GameEffectsManager>
    {
        /// <summary>
        /// Outer key is the hit type; inner key is a material name with " (Instance)" appended, the
        /// form used when a collider's material is looked up.
        /// </summary>
        private Dictionary<HitReactionTypes, Dictionary<string, MaterialHitReaction>> dict = new Dictionary<HitReactionTypes, Dictionary<string, MaterialHitReaction>>();
        /// <summary>
        /// For each hit type, the inner key of its block's first entry, used when the struck
        /// material has no entry.
        /// </summary>
        private Dictionary<HitReactionTypes, string> defultDict = new Dictionary<HitReactionTypes, string>();

        [Header("Pooled Objects")]

        [SerializeField] private GameObject _VisualFXObject;
        [SerializeField] private GameObject _decalObject;

        [Header("Hit Reaction Blocks")]
        [SerializeField] private HitReactionBlockDefinition[] _hitReactionBlocks;

        /// <summary>
        /// Unity appends this suffix to the names of instantiated materials.
        /// </summary>
        private const string INSTANCE = " (Instance)";

        /// <summary>
        /// Subscribers receive each impulse and its world position; with no subscribers, impulses
        /// are dropped.
        /// </summary>
        public Action<AmbientHapticImpulse, Vector3> PlayAmbientHapticClientAction;

        protected override void OnSingletonAwake()
        {
            base.OnSingletonAwake();
            InitializeHitReactionBlocks();
        }
        #region Visual Effects

        [Tooltip("DO NOT PARENT THE RETURNED OBJECT DDOL")]
        public void PlayEffect(VFXParams visualEffectParams, Vector3 pos, Quaternion rot)
        {
            // A 5 s lifetime is passed through; obj is null when the pool has nothing free and
            // nothing it may evict.
            var obj = GenericMonoBehaviourSingleton<GamePoolingManager>.Instance.SpawnObject<VFXPooledObject>(_VisualFXObject, visualEffectParams.PoolPriority, pos, rot, 5.0f, PoolTpe.VFX);

            if (obj != null)
            {
                obj.PlayVisualEffect(visualEffectParams.VisualEffectAsset, null);
            }
        }
        public void PlayEffectFollow(VFXParams visualEffectParams, Transform follow)
        {
            // follow must be non-null, since its pose is read here before spawning.
            var obj = GenericMonoBehaviourSingleton<GamePoolingManager>.Instance.SpawnObject<VFXPooledObject>(_VisualFXObject, visualEffectParams.PoolPriority, follow.position, follow.rotation, 5.0f, PoolTpe.VFX);

            if (obj != null)
            {
                obj.PlayVisualEffect(visualEffectParams.VisualEffectAsset, in follow);
            }
        }
        public void PoolDecal(float scale, Vector3 pos, Quaternion rot, float time = 5)
        {
            var obj = GenericMonoBehaviourSingleton<GamePoolingManager>.Instance.SpawnObject<DecalPooledObject>(_decalObject, 0, pos, rot, time, PoolTpe.Decal);
            // SpawnObject can return null when the pool is exhausted; then no decal is placed.
            if (obj != null)
                obj.InitializeDecal(scale);
        }


        #endregion Visual Effects
        #region Hit Reactions
        private void InitializeHitReactionBlocks()
        {
            if (_hitReactionBlocks.Length == 0)
                return;

            for (int i = 0; i < _hitReactionBlocks.Length; ++i)
            {

                var tempDict = new Dictionary<string, MaterialHitReaction>();

                for (int j = 0; j < _hitReactionBlocks[i]._MaterialHitReactions.Length; ++j)
                {
                    // Add throws on a repeated material name within one block.
                    tempDict.Add(_hitReactionBlocks[i]._MaterialHitReactions[j].HitMaterial.name + INSTANCE, _hitReactionBlocks[i]._MaterialHitReactions[j]);
                }

                // Entry 0 must exist, so an empty block throws here; a second block with the same
                // hit type also throws.
                defultDict.Add(_hitReactionBlocks[i]._HitReactionType, _hitReactionBlocks[i]._MaterialHitReactions[0].HitMaterial.name + INSTANCE);
                dict.Add(_hitReactionBlocks[i]._HitReactionType, tempDict);
            }
        }
        public void PlayHitReatcion(HitReactionTypes hitReactionType, RaycastHit hit)
        {
            string name = "";

            // A shared material gets the suffix added; otherwise collider.material is read and its
            // name is used without adding it.
            if (hit.collider.sharedMaterial != null)
            {
                name = hit.collider.sharedMaterial.name + INSTANCE;
            }
            else
            {
                name = hit.collider.material.name;
            }

            // A block must exist for hitReactionType. Example: a material named Ice gives "Ice
            // (Instance)"; if the block lacks that key, the first entry's reaction plays.
            if (name == "" || !dict[hitReactionType].ContainsKey(name))
                name = defultDict[hitReactionType];

            GenericMonoBehaviourSingleton<GameAudioManager>.Instance.PlaySound(dict[hitReactionType][name].LayerAudio, hit.point); //for Rigidbody Hits
            // Turns the effect's forward axis onto the surface normal, so it points out of the hit
            // surface.
            var targetRotation = Quaternion.FromToRotation(Vector3.forward, hit.normal);//spawns Effect in direction of the normal

            PlayEffect(dict[hitReactionType][name].LayerVFX, hit.point, targetRotation); //For player bullets

        }
        #endregion Hit Reactions

        /// <summary>
        /// Restarting a running sequence stops the earlier coroutine first, so only one run writes
        /// to the renderer.
        /// </summary>
        public void StartPropertyValueSequence(PropertyValue propertyValue)
        {
            if (propertyValue.isInUse)
                StopCoroutine(propertyValue.coroutine);

            propertyValue.isInUse = true;
            propertyValue.coroutine = StartCoroutine(PropertyValueSequence(propertyValue));
        }
        private IEnumerator PropertyValueSequence(PropertyValue propertyValue)
        {
            // Created once and kept on the PropertyValue for later runs.
            if (propertyValue.block == null)
                propertyValue.block = new MaterialPropertyBlock();

            float time = 0.0f;

            bool isInUse = true;

            while (isInUse)
            {

                if (propertyValue == null || propertyValue.meshRenderer == null)
                    yield break;

                isInUse = false;
                // Runs until elapsed time passes the last key's time; a last key at 0.5 s gives
                // about half a second of frames. The curve needs at least one key.
                if (time < propertyValue.curve.keys[propertyValue.curve.length - 1].time) //if are gerater than the curves end time stop playing
                {
                    isInUse = true;
                    // exampleValue is the shader property name that receives the sampled float.
                    propertyValue.block.SetFloat(propertyValue.exampleValue, propertyValue.curve.Evaluate(time));
                    propertyValue.meshRenderer.SetPropertyBlock(propertyValue.block);
                    time += Time.deltaTime;
                }

                if (!isInUse) //end editor running when play is done
                    break;
                yield return null;
            }
            // Clearing these lets the next start skip StopCoroutine.
            propertyValue.isInUse = false;
            propertyValue.coroutine = null;
        }

        #region Haptic Feedback
        public void PlayAmbientHapticImpulse(AmbientHapticImpulse AmbientHapticImpulse, Vector3 location)
        {
            PlayAmbientHapticClientAction?.Invoke(AmbientHapticImpulse, location);
        }
        public void PlayAmbientHapticCurve(AmbientHapticCurve ambientHpaticCurve, Transform transform)
        {
            StartCoroutine(HapticCurvSequence(ambientHpaticCurve, transform));
        }
        private IEnumerator HapticCurvSequence(AmbientHapticCurve ambientHpaticCurve, Transform transform)
        {
            // Splits the impulse duration into Steps ticks: Duration 0.5 with Steps 5 gives 0.1 s
            // impulses, sampled at curve times 0, 0.1, 0.2, 0.3 and 0.4, each scaled by the base
            // amplitude.
            float tick = ambientHpaticCurve.Impulse.Duration / ambientHpaticCurve.Steps;

            // AmbientHapticImpulse is a struct, so this copy can be changed without altering the
            // curve's settings.
            var impulse = ambientHpaticCurve.Impulse;
            impulse.Duration = tick;

            for (int i = 0; i < ambientHpaticCurve.Steps; ++i)
            {
                impulse.Amplitude = ambientHpaticCurve.HapticCurve.Evaluate(tick * i) * ambientHpaticCurve.Impulse.Amplitude;
                // Position is read at each step, so the impulses follow a moving transform.
                PlayAmbientHapticClientAction?.Invoke(impulse, transform.position);
                yield return new WaitForSeconds(ambientHpaticCurve.Impulse.Duration / ambientHpaticCurve.Steps);
            }
        }
        #endregion Haptic Feedback
    }
}
