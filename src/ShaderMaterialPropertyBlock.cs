/*
 * Animates and sets float and colour shader properties on a group of renderers through one shared
 * MaterialPropertyBlock. Awake indexes the inspector-configured animation groups by key.
 * PlayFeedback queues a curve animation under a key and starts one coroutine per key. Each frame,
 * that coroutine sums all of the key's running curves, clamps the sum to the group's limits,
 * writes it to the block and reapplies the block to every renderer until no curve remains. The
 * flat setters write into the same block, so their values are carried along whenever any animation
 * reapplies it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShaderMaterialPropertyBlock : MonoBehaviour {

    [Header("Animations")]
    [SerializeField] private PropertyBlockAnimationGroup[] _aniations;

    [SerializeField] private Renderer[] rend;

    private MaterialPropertyBlock block;
    public MaterialPropertyBlock MaterialPropertyBlcok => block;

    private Dictionary<string, PropertyBlockAnimationGroup> BaseAnimations = new Dictionary<string, PropertyBlockAnimationGroup>();
    /// <summary>
    /// Holds the keys that have a running coroutine, from PlayFeedback until that coroutine
    /// finishes; PlayFeedback uses it to decide whether to start one.
    /// </summary>
    private Dictionary<string, ValueStats> KeyAnimations = new Dictionary<string, ValueStats>();

    [System.Serializable]
    private class PropertyBlockAnimationGroup
    {
        public string Key;

        public PropertyBlockAnimation[] Animations;

        /// <summary>
        /// The coroutine clamps the summed value of all running curves to this X..Y range.
        /// </summary>
        public Vector2 Limits = new Vector2(0,1);
    }

    [System.Serializable]
    private class PropertyBlockAnimation
    {
        public AnimationCurve curve;
        public float startingValue = 1;
        public float time = 1;
        /// <summary>
        /// Curve output is clamped to 0..1 by Lerp, then mapped onto reMap.x..reMap.y.
        /// </summary>
        public Vector2 reMap = new Vector2(0, 1);
    }

    private class ValueStats
    {
        public float value;
        public List<MicroStats> currentAnimations = new List<MicroStats>();
    }

    private class MicroStats
    {
        public int KeyIndex;
        public int AnimationIndex;
        public float time;
    }
    private void Awake()
    {
        block = new MaterialPropertyBlock();

        foreach (Renderer item in rend)
        {
            item.SetPropertyBlock(block);
        }

        for (int i = 0; i < _aniations.Length; i++)
        {
            // Dictionary.Add throws on a duplicate Key, so each group key must be unique.
            BaseAnimations.Add(_aniations[i].Key, _aniations[i]);
        }
    }

    private void OnDisable()
    {
        // Disabling stops the key coroutines, so their entries go too and the next PlayFeedback
        // starts a new one.
        KeyAnimations.Clear();
    }

    [System.Serializable]
    public class AnimationParams
    {
        public string Key;
        public int Index;
    }

    public void PlayFeedback(AnimationParams animationParams)
    {
        if (KeyAnimations.ContainsKey(animationParams.Key))
        {
            // The running coroutine picks up the new entry on its next frame, so overlapping plays
            // stack instead of restarting.
            KeyAnimations[animationParams.Key].currentAnimations.Add(new MicroStats { time = 0, KeyIndex = animationParams.Index });
        }
        else
        {
            KeyAnimations[animationParams.Key] = new ValueStats();
            KeyAnimations[animationParams.Key].currentAnimations.Add(new MicroStats { time = 0, KeyIndex = animationParams.Index });
            StartCoroutine(FeedbackAnimaton(animationParams.Key, animationParams.Index));
        }
    }

    private IEnumerator FeedbackAnimaton(string key, int index)
    {
        bool isPlaying = true;
        while(isPlaying)
        {
            isPlaying = false;

            float totalV = 0;
            // Walks backwards so that RemoveAt doesn't shift entries not yet visited.
            for ( int i = KeyAnimations[key].currentAnimations.Count -1; i >= 0; i--)
            {
                int Index = KeyAnimations[key].currentAnimations[i].KeyIndex;

                // Time is normalized: a 0.5 s animation at 0.02 s per frame advances 0.04 per
                // frame.
                KeyAnimations[key].currentAnimations[i].time += Time.deltaTime / BaseAnimations[key].Animations[Index].time;

                float v = Mathf.Lerp(BaseAnimations[key].Animations[Index].reMap.x, BaseAnimations[key].Animations[Index].reMap.y, BaseAnimations[key].Animations[Index].curve.Evaluate(KeyAnimations[key].currentAnimations[i].time));

                totalV += v;

                // A finished entry still adds its final value this frame before it is dropped.
                if (KeyAnimations[key].currentAnimations[i].time > 1)
                {
                    KeyAnimations[key].currentAnimations.RemoveAt(i);
                }
                else { isPlaying = true; }
            }

            // Example: two overlapping curves at 0.7 each sum to 1.4, which the default limits of
            // 0..1 clamp to 1.
            block.SetFloat(key, Mathf.Clamp(totalV, BaseAnimations[key].Limits.x, BaseAnimations[key].Limits.y));

            foreach (var item in rend)
            {
                item.SetPropertyBlock(block);
            }
            yield return null;
        }
        // Removing the key lets the next PlayFeedback start a fresh coroutine.
        KeyAnimations.Remove(key);
    }

    public void SetValueAnimationAdditive(AnimationParams animationParams, float value)
    {
        if (!BaseAnimations.ContainsKey(animationParams.Key)) { return; }

        // Samples the curve at the given point instead of over time and writes that single
        // remapped value straight to the block, without applying the group's limits.
        float v = Mathf.Lerp(BaseAnimations[animationParams.Key].Animations[animationParams.Index].reMap.x, BaseAnimations[animationParams.Key].Animations[animationParams.Index].reMap.y, BaseAnimations[animationParams.Key].Animations[animationParams.Index].curve.Evaluate(value));

        if (KeyAnimations.ContainsKey(animationParams.Key))
        {
            KeyAnimations[animationParams.Key].value += v;
        }

        if (block != null)
        {
            block.SetFloat(animationParams.Key, v);
        }

        foreach (var item in rend)
        {
            item.SetPropertyBlock(block);
        }
    }

    [System.Serializable] public class LimitParams
    {
        public ShaderMaterialPropertyBlock MaterialPropertyBlock;
        public string Key;
        public Vector2 LowerLimits;
        public Vector2 UpperLimits;
        public AnimationCurve AnimationCurve;
    }

    [System.Serializable]
    public class SetValueFlatParams
    {
        public string Key;
        public float Value;
    }

    public void SetValueFlat(string key, float value)
    {
        block.SetFloat(key, value);

        foreach (var item in rend)
        {
            item.SetPropertyBlock(block);
        }
    }

    public void SetKeyLinits(string key, Vector2 limits)
    {
        // Throws KeyNotFoundException for a key that isn't configured; a running coroutine uses
        // the new limits from its next frame.
        BaseAnimations[key].Limits = limits;
    }

    public void SetColourFlat(string key, Color Color)
    {
        block.SetColor(key, Color);

        foreach (var item in rend)
        {
            item.SetPropertyBlock(block);
        }
    }
}
