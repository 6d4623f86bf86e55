/*
 * Gives every test a freshly built world and shared helpers. The constructor resets the engine,
 * runs the game assembly's load-time initialisers, and builds Load, then Main, stepping a frame
 * after each. The properties find live pooled components and read their fields by name.
 */
using System.Collections.Generic;
using System.Linq;
using Nordetor.Example;
using Nordetor.Management;
using UnityEngine;
using UnityEngine.VFX;
using Xunit;

// The stand-in's world is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Nordetor.Tests
{
    /// <summary>
    /// A fresh world for each test: the Load scene woken, Main made active and its objects built
    /// and started, as the example does.
    /// </summary>
    public abstract class World
    {
        /// <summary>
        /// One simulated frame, in seconds, as passed to Engine.Step.
        /// </summary>
        protected const float Frame = 0.02f;
        protected readonly Scenes.Load Load;
        protected readonly Scenes.Main Main;

        protected World()
        {
            Engine.Reset();
            Engine.RunInitializeOnLoadMethods(typeof(PlayerController).Assembly);
            Load = Scenes.BuildLoad();
            // Load must run a frame before Main is built, and Main one after, so both have woken
            // and started before a test begins.
            Engine.Step(Frame);
            Main = Scenes.BuildMain();
            Engine.Step(Frame);
        }

        /// <summary>
        /// Only active pooled objects count, so a sound or effect drops out as soon as it is
        /// returned.
        /// </summary>
        protected IEnumerable<AudioSource> Sounds => Engine.Live<AudioPooledObject>().Where(a => a.gameObject.activeSelf).Select(a => Engine.Get<AudioSource>(a, "source"));
        protected IEnumerable<VisualEffect> Effects => Engine.Live<VFXPooledObject>().Where(v => v.gameObject.activeSelf).Select(v => Engine.Get<VisualEffect>(v, "_visualEffect"));
        protected bool Playing(string clip) => Sounds.Any(s => s.clip.name == clip);
        protected bool Showing(string asset) => Effects.Any(v => v.visualEffectAsset.name == asset);
        protected float Fuel => Engine.Get<float>(Main.Generator, "currentFeulAmount");

        /// <summary>
        /// Copies the renderer's current property block into a new one, so tests can read back what
        /// the helpers wrote.
        /// </summary>
        protected static MaterialPropertyBlock Block(Renderer renderer)
        {
            var block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);
            return block;
        }

        /// <summary>
        /// The tolerance is inclusive on both sides.
        /// </summary>
        protected static void Near(float expected, float actual, float tolerance = 0.01f) => Assert.InRange(actual, expected - tolerance, expected + tolerance);

        protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) => Assert.True((expected - actual).magnitude <= tolerance, $"expected {expected}, got {actual}");
    }
}
