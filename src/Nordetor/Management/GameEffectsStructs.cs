/*
 * Inspector-serialized data read by the effects manager: sound and visual-effect pairs for each
 * material, grouped by hit type; playback settings that carry a pool priority; a curve-driven
 * material property animation with its runtime state; and haptic impulse settings.
 */
using UnityEngine;
using System;
using Nordetor;
using UnityEngine.VFX;

namespace Nordetor.Management
{
    public enum RescourceType
    {
        Feul,
        Construction
    }
    [Serializable]
    public class RescourceDefinition
    {
        public RescourceType RescourceType;
    }
    public enum HitReactionTypes
    {
        Light,
        Heavy,
    }

    //this class is just used for pooling in VFX
    [Serializable]
    public class VFXParams
    {
        [Tooltip("Visual Effect")]
        [SerializeField]public VisualEffectAsset VisualEffectAsset;

        /// <summary>
        /// Indexes the pool's priority lists, so it must stay below that pool's priority count.
        /// When the pool is full, a request may evict from its own level or any higher-numbered
        /// one, so 0 can take from every level.
        /// </summary>
        [Tooltip("Lower the value, Higher the Priority")]
        [Range(0,4)]
        [SerializeField]public int PoolPriority = 4;
    }

    //this class is just used for pooling in SFX
    [Serializable]
    public class AudioParams
    {
        [Tooltip("Audio Clip")]
        [SerializeField]public AudioClip AudioClip;

        [Range(0,1)]
        [SerializeField]public float Volume = 1;

        [SerializeField]public float Pitch = 1;

        /// <summary>
        /// Used directly as an index into the pool's priority lists, as in VFXParams.
        /// </summary>
        [Tooltip("Lower the value, Higher the Priority")]
        [Range(0,4)]
        [SerializeField]public int PoolPriority = 4;
    }

    [Serializable]
    public class MaterialHitReaction
    {
        /// <summary>
        /// Its name plus " (Instance)" is the lookup key, so names must be unique within a block.
        /// </summary>
        public PhysicsMaterial HitMaterial;
        public AudioParams LayerAudio;
        public VFXParams LayerVFX;
    }

    /// <summary>
    /// One hit type's reactions; entry 0 is the fallback for materials with no entry.
    /// </summary>
    [Serializable]
    public class HitReactionBlockDefinition
    {
        public HitReactionTypes _HitReactionType;
        public MaterialHitReaction[] _MaterialHitReactions;
    }


    [Serializable]
    public class PropertyValue
    {
        /// <summary>
        /// Passed as the shader property name to MaterialPropertyBlock.SetFloat.
        /// </summary>
        public string exampleValue;
        /// <summary>
        /// Sampled in seconds; the time of its last key ends the run.
        /// </summary>
        public AnimationCurve curve;
        public Renderer meshRenderer;

        /// <summary>
        /// Runtime state owned by StartPropertyValueSequence; block is created on the first run.
        /// </summary>
        [HideInInspector] public MaterialPropertyBlock block;
        [HideInInspector] public bool isInUse;
        [HideInInspector] public Coroutine coroutine;
    }

    [Serializable]
    public class AmbientHapticCurve
    {
        [Header("Curve Properties")]
        public AnimationCurve HapticCurve;
        /// <summary>
        /// Number of equal ticks the impulse duration is split into.
        /// </summary>
        [Range(1, 100)]
        public int Steps;

        [Header("Impulse")]
        public AmbientHapticImpulse Impulse;
    }
    /// <summary>
    /// A value type, copied on assignment.
    /// </summary>
    [Serializable]
    public struct AmbientHapticImpulse
    {
        [Header("Haptic Properties")]
        [Range(0f, 1f)]
        public float Amplitude;
        [Range(0f, 1f)]
        public float Duration;
        [Header("3D Haptic Settings")]
        public float MinDistance;
        public float MaxDistance;
    }
}
