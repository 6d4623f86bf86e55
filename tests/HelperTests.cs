/*
 * Runs xUnit checks on the helper components of the Main scene that World builds before each test.
 * Shader-colour and feedback writers are read back through each renderer's property block, and
 * transform, spacing, flicker and timed helpers through their transforms and active flags. Time
 * moves only through Engine.Run and Engine.Step, so each assertion reads state after an exact span
 * of simulated time.
 */
using System;
using UnityEngine;
using Xunit;

namespace Nordetor.Tests
{
    public class HelperTests : World
    {
        [Fact]
        public void ShaderColours_WrittenIntoEachRenderersPropertyBlock()
        {
            var h = Main.Helpers;
            // Read before any call, so 0.25 grey is what the lerp helper writes by itself at
            // start.
            Assert.Equal(new Color(0.25f, 0.25f, 0.25f), Block(h.LerpRenderer).GetColor("_BaseColor"));
            h.Colour.SetColour(new Color(0.2f, 0.4f, 0.6f));
            Assert.Equal(new Color(0.2f, 0.4f, 0.6f), Block(h.ColourRenderer).GetColor("_BaseColor"));
            // Index 2 of the colour array set up in the scene gives pure blue.
            h.ColourArray.SetColour(2);
            Assert.Equal(new Color(0f, 0f, 1f), Block(h.ArrayRenderer).GetColor("_BaseColor"));
        }

        [Fact]
        public void Feedback_PlaysRemappedCurves_OverlapsSummedAndClampedToTheKeysLimits()
        {
            var feedback = Main.Helpers.Feedback;
            var hit = new ShaderMaterialPropertyBlock.AnimationParams { Key = "_Hit", Index = 0 };
            float Value() => Block(Main.Helpers.FeedbackRenderer).GetFloat("_Hit");

            feedback.PlayFeedback(hit);
            Engine.Run(0.5f);
            // Half a second into a single play, the remapped curve gives about 0.8.
            Near(0.8f, Value());

            // The extra 0.6 s outlasts the first play. The two later plays then overlap, and their
            // sum passes 1 and is clamped to an upper limit of 1.
            Engine.Run(0.6f);
            feedback.PlayFeedback(hit);
            Engine.Run(0.3f);
            feedback.PlayFeedback(hit);
            Engine.Run(0.2f);
            Assert.Equal(1f, Value());

            Engine.Run(1.1f);
            // With the upper limit cut to 0.5, the same 0.8 peak reads back as 0.5.
            feedback.SetKeyLinits("_Hit", new Vector2(0f, 0.5f));
            feedback.PlayFeedback(hit);
            Engine.Run(0.5f);
            Assert.Equal(0.5f, Value());

            Engine.Run(0.6f);
            feedback.PlayFeedback(hit);
            // Turning the object off and on between two plays still leaves the second play running
            // and clamped to 0.5.
            feedback.gameObject.SetActive(false);
            feedback.gameObject.SetActive(true);
            feedback.PlayFeedback(hit);
            Engine.Run(0.5f);
            Assert.Equal(0.5f, Value());

            Engine.Run(0.6f);
            // Samples the curve at 0.5 and writes at once with no frame run, giving 0.8. The flat
            // write after it holds 3, outside the 0.5 limit.
            feedback.SetValueAnimationAdditive(hit, 0.5f);
            Near(0.8f, Value());
            feedback.SetValueFlat("_Hit", 3f);
            Assert.Equal(3f, Value());
            feedback.SetColourFlat("_Tint", new Color(1f, 0f, 0f));
            Assert.Equal(new Color(1f, 0f, 0f), Block(Main.Helpers.FeedbackRenderer).GetColor("_Tint"));
        }

        [Fact]
        public void TransformHelpers_ScaleSpaceHoldParentAndBar()
        {
            var h = Main.Helpers;
            Engine.Run(0.3f);
            // Scale x follows 1 + 0.5·(sin(2t)+1)/2 over Time.time, so it stays between 1 and 1.5.
            // For example, t = 0.34 gives sin(0.68) ≈ 0.63 and x ≈ 1.41. Only x moves.
            Near(1f + 0.5f * (Mathf.Sin(2f * Time.time) + 1f) * 0.5f, h.SinWave.transform.localScale.x, 0.001f);
            Assert.Equal(1f, h.SinWave.transform.localScale.y);

            h.HeldBody.AddForce(new Vector3(0f, 500f, 0f));
            Engine.Run(0.5f);
            // The 500 upward force does not carry the held object off: half a second later it sits
            // between 2 and 2.21 locally.
            Assert.InRange(h.Held.transform.localPosition.y, 2f, 2.21f);

            Assert.Same(h.NewParent, h.Parented.parent);
            Near(0.4f, h.BarFill.localScale.z);
            // The bar fills along z only; x keeps 1.
            h.Bar.SetScale(0.7f);
            Near(0.7f, h.BarFill.localScale.z);
            Assert.Equal(1f, h.BarFill.localScale.x);
        }

        [Fact]
        public void SpaceChildren_StandOneIntervalApart_CentredOnTheParent()
        {
            var spacer = Main.Helpers.Spacer.transform;
            // Children stand 0.5 apart and centred on the parent. With four of them, x runs -0.75,
            // -0.25, 0.25, 0.75.
            for (int i = 0; i < spacer.childCount; i++) Near(-0.75f + 0.5f * i, spacer.GetChild(i).localPosition.x, 0.0001f);
        }

        [Fact]
        public void VisibilityAndLifetime_FlickerToggleEditorOnlyAndProjectile()
        {
            var h = Main.Helpers;
            // FindIndex gives the first active object, or -1 when none is active.
            int Shown() => Array.FindIndex(h.FlickerObjects, o => o.activeSelf);
            Assert.Equal(0, Shown());
            Engine.Run(1f);
            // After one second the flicker has moved from object 0 to object 2, and half a second
            // later it is back at 0.
            Assert.Equal(2, Shown());
            Engine.Run(0.5f);
            Assert.Equal(0, Shown());

            // Read before any further frame. Unity's overloaded == null is true for destroyed
            // objects as well as unset ones.
            Assert.True(h.EditorOnly == null);
            Assert.True(h.Toggle.gameObject.activeSelf);
            Assert.True(h.Projectile == null);
        }

        [Fact]
        public void ToggleAndProjectile_WaitTheirDelays()
        {
            var h = Main.Helpers;
            // One frame starts both timers: the toggle goes inactive and the projectile exists.
            // After 0.1 s the toggle is back, and by 1 s in total the projectile is gone.
            Engine.Step(Frame);
            Assert.False(h.Toggle.gameObject.activeSelf);
            Assert.False(h.Projectile == null);
            Engine.Run(0.1f);
            Assert.True(h.Toggle.gameObject.activeSelf);
            Engine.Run(0.9f);
            Assert.True(h.Projectile == null);
        }
    }
}
