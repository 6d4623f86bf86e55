/*
 * Exercises the Load scene's managers end to end: pooling caps and reuse, pooled effects and
 * decals, hit reactions, property curves and haptics, pooled audio, stored settings, save slots
 * and the scene fade. Pooled objects are found through World's Sounds and Effects views, which
 * list only active ones, so a return to the pool shows as activeSelf going false. Time is advanced
 * with Engine.Run, and each check is timed just either side of a lifetime or fade edge.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nordetor.Example;
using Nordetor.Interfaces;
using Nordetor.Management;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using Xunit;

namespace Nordetor.Tests
{
    public class ManagementTests : World
    {
        #region Pooling
        /// <summary>
        /// Set by SmallPool. The pooling tests use this manager, not the one in Load.
        /// </summary>
        private GameObject prefab;
        private GamePoolingManager pool;

        /// <summary>A pool of three objects, priority 0 capped at 3 and priority 1 at 2.</summary>
        private void SmallPool()
        {
            // The prefab is the one the audio manager spawns, read from its _audioObject field by
            // name.
            prefab = Engine.Get<GameObject>(Load.Audio, "_audioObject");
            var go = Scenes.Object("Small Pool");
            // poolData is written before the object is activated, so the manager has its limits
            // when it wakes. The pool total of 3 is below the sum of the two priority caps, 5.
            pool = Scenes.Add<GamePoolingManager>(go, ("poolData", new[]
            {
                new GamePoolingManager.PoolData { PoolType = PoolTpe.SFX, MaxObjects = 3, PriorityData = new[] { new GamePoolingManager.PriorityData { MaxObjects = 3 }, new GamePoolingManager.PriorityData { MaxObjects = 2 } } },
            }));
            go.SetActive(true);
        }

        /// <summary>
        /// A lower number ranks higher, so 0 is the top priority. Every spawn goes to the SFX pool.
        /// </summary>
        private AudioPooledObject Spawn(int priority) => pool.SpawnObject<AudioPooledObject>(prefab, priority, Vector3.zero, Quaternion.identity, 60f, PoolTpe.SFX);

        [Fact]
        public void Pooling_ReturnedObjectsAreReused_AndASceneChangeReturnsEveryActiveOne()
        {
            SmallPool();
            var a = Spawn(0);
            Assert.True(a.gameObject.activeSelf);
            // Spawned objects sit under the pool's first child, not under the manager itself.
            Assert.Same(pool.transform.GetChild(0), a.transform.parent);
            a.ReturnToPool();
            // A returned object comes back on the next spawn, whatever its priority.
            Assert.Same(a, Spawn(1));
            var b = Spawn(0);
            Assert.NotSame(a, b);

            // Loading a scene returns every active object, and the next spawn reuses the first one
            // again.
            SceneManager.LoadScene("Main");
            Assert.False(a.gameObject.activeSelf || b.gameObject.activeSelf);
            Assert.Same(a, Spawn(0));

            // b is destroyed and a frame stepped so the destruction takes effect, and the pool
            // must then hand out a live object other than b. Assert.True(c) uses Unity's bool
            // conversion, which is false for a destroyed object.
            Object.Destroy(b.gameObject);
            Engine.Step(Frame);
            var c = Spawn(0);
            Assert.True(c);
            Assert.NotSame(b, c);
        }

        [Fact]
        public void Pooling_AFullPriorityTakesBackItsOldest()
        {
            SmallPool();
            var a = Spawn(1);
            var b = Spawn(1);
            // Priority 1 holds two, so a third spawn at that priority takes back its oldest, a,
            // while b stays active. The next such spawn takes b.
            Assert.Same(a, Spawn(1));
            Assert.True(b.gameObject.activeSelf);
            Assert.Same(b, Spawn(1));
        }

        [Fact]
        public void Pooling_AtTheCapTakesTheOldestOfTheLowestPriority_OrNullAboveIt()
        {
            SmallPool();
            var low1 = Spawn(1);
            var low2 = Spawn(1);
            var high = Spawn(0);
            // low1, low2 and high fill the pool's 3. A priority 0 spawn then takes the oldest of
            // the lowest priority in use, low1, then low2. Once all three are at priority 0,
            // nothing ranks below priority 1, so that spawn gets null.
            Assert.Same(low1, Spawn(0));
            Assert.True(low2.gameObject.activeSelf && high.gameObject.activeSelf);
            Assert.Same(low2, Spawn(0));
            Assert.Null(Spawn(1));
        }

        [Fact]
        public void Pooling_AMissingPoolLogsAnErrorAndGivesNull()
        {
            SmallPool();
            int errors = 0;
            Application.logMessageReceived += (message, trace, type) => errors += type == LogType.Error ? 1 : 0;
            // This overload passes no pool type and asks for a pool this manager lacks. Exactly
            // one error is logged.
            Assert.Null(pool.SpawnObject<AudioPooledObject>(prefab, 0, Vector3.zero, Quaternion.identity));
            Assert.Equal(1, errors);
        }
        #endregion Pooling

        [Fact]
        public void Effects_PlayFollowAndReturnAfterFiveSeconds()
        {
            Load.Effects.PlayEffect(Scenes.Effect("Dust"), new Vector3(1f, 2f, 3f), Quaternion.identity);
            var dust = Effects.Single(v => v.visualEffectAsset.name == "Dust");
            Near(new Vector3(1f, 2f, 3f), dust.transform.position);
            // Dust is still active at 4.9 s and has been returned by 5.02 s.
            Engine.Run(4.9f);
            Assert.True(dust.gameObject.activeSelf);
            Engine.Run(0.12f);
            Assert.False(dust.gameObject.activeSelf);

            var target = Scenes.Object("Target", new Vector3(5f, 0f, 0f));
            target.SetActive(true);
            Load.Effects.PlayEffectFollow(Scenes.Effect("Trail"), target.transform);
            var trail = Effects.Single(v => v.visualEffectAsset.name == "Trail");
            // The trail is moved to its target each frame. Destroying the target returns the trail
            // within three frames.
            target.transform.position = new Vector3(6f, 1f, 0f);
            Engine.Step(Frame);
            Near(target.transform.position, trail.transform.position);
            Object.Destroy(target);
            Engine.Run(0.06f);
            Assert.False(trail.gameObject.activeSelf);
        }

        [Fact]
        public void Decals_ScaledFromThePrefabSize_FadeOverTheLastFifth_ThenReturn()
        {
            // Size 2 gives a 2-unit cube, and the lifetime is 1 s. The fade holds at 1 until the
            // last fifth (0.8 to 1 s), is near 0.5 at 0.9 s, and the decal has been returned by
            // 1.04 s.
            Load.Effects.PoolDecal(2f, Vector3.zero, Quaternion.identity, 1f);
            var decal = Engine.Live<DecalProjector>().Single(d => d.gameObject.activeSelf);
            Near(new Vector3(2f, 2f, 2f), decal.size);
            Engine.Run(0.7f);
            Assert.Equal(1f, decal.fadeFactor);
            Engine.Run(0.2f);
            Near(0.5f, decal.fadeFactor, 0.11f);
            Engine.Run(0.14f);
            Assert.False(decal.gameObject.activeSelf);

            // The decal just returned is the one reused, resized to 3 with its fade reset to 1.
            Load.Effects.PoolDecal(3f, Vector3.zero, Quaternion.identity, 1f);
            Assert.True(decal.gameObject.activeSelf);
            Near(new Vector3(3f, 3f, 3f), decal.size);
            Assert.Equal(1f, decal.fadeFactor);

            // Four more decals run out, then every pooled decal is destroyed. The last call must
            // still work with nothing live to reuse; the test passes if nothing throws.
            for (int i = 0; i < 4; i++) Load.Effects.PoolDecal(1f, Vector3.zero, Quaternion.identity, 1f);
            Engine.Run(1.1f);
            foreach (var pooled in Engine.Live<DecalProjector>().ToList()) Object.Destroy(pooled.gameObject);
            Engine.Step(Frame);
            Load.Effects.PoolDecal(1f, Vector3.zero, Quaternion.identity, 1f);
        }

        [Fact]
        public void HitReactions_PickedByTheCollidersMaterial_FirstEntryForUnknownOnes()
        {
            // Casts down onto the prop layer from (20, 5, 20). The hit lands at height 1 with an
            // upward normal.
            Physics.Raycast(new Vector3(20f, 5f, 20f), Vector3.down, out var hit, 10f, 1 << Scenes.PropLayer);
            // The shared physic material on Main.Ice picks the reaction: metal gives Metal Hit
            // plus Sparks, facing the normal at the hit point.
            Main.Ice.sharedMaterial = Scenes.MetalMaterial;
            Load.Effects.PlayHitReatcion(HitReactionTypes.Light, hit);
            Assert.True(Playing("Metal Hit") && !Playing("Ground Hit"));
            var sparks = Effects.Single(v => v.visualEffectAsset.name == "Sparks");
            Near(Vector3.up, sparks.transform.forward);
            Near(new Vector3(20f, 1f, 20f), sparks.transform.position);

            Main.Ice.sharedMaterial = Scenes.IceMaterial;
            Load.Effects.PlayHitReatcion(HitReactionTypes.Light, hit);
            Assert.True(Playing("Ground Hit") && Showing("Dust"));

            // Waits past the five-second effect lifetime so the earlier Dust is returned and the
            // next check sees only the new one. A null material falls to the first entry, the
            // ground reaction.
            Engine.Run(5.1f);
            Main.Ice.sharedMaterial = null;
            Load.Effects.PlayHitReatcion(HitReactionTypes.Light, hit);
            Assert.True(Playing("Ground Hit") && Showing("Dust"));
        }

        [Fact]
        public void PropertyCurvesAndHaptics()
        {
            var renderer = Main.Helpers.ColourRenderer;
            var value = new PropertyValue { exampleValue = "_Glow", curve = AnimationCurve.Linear(0f, 0f, 1f, 1f), meshRenderer = renderer };
            // A linear 0-to-1 curve over 1 s on _Glow reads about 0.5 half way through.
            Load.Effects.StartPropertyValueSequence(value);
            Engine.Run(0.5f);
            Near(0.5f, Block(renderer).GetFloat("_Glow"), 0.03f);
            // Starting the same value again restarts its curve, so 0.2 s later it reads 0.2, not
            // 0.7.
            Load.Effects.StartPropertyValueSequence(value);
            Engine.Run(0.2f);
            Near(0.2f, Block(renderer).GetFloat("_Glow"), 0.03f);
            // Once the curve ends, the value is marked free and its coroutine cleared.
            Engine.Run(1f);
            Assert.False(value.isInUse);
            Assert.Null(value.coroutine);

            var impulses = new List<(AmbientHapticImpulse impulse, Vector3 at)>();
            // The client action receives the impulse and position as passed.
            Load.Effects.PlayAmbientHapticClientAction += (impulse, at) => impulses.Add((impulse, at));
            Load.Effects.PlayAmbientHapticImpulse(new AmbientHapticImpulse { Amplitude = 0.3f }, Vector3.one);
            Assert.Equal((0.3f, Vector3.one), (impulses[0].impulse.Amplitude, impulses[0].at));

            var curve = new AmbientHapticCurve { HapticCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f), Steps = 4, Impulse = new AmbientHapticImpulse { Amplitude = 0.8f, Duration = 1f } };
            // Four steps over a 1 s impulse sample the falling curve at 0, 0.25, 0.5 and 0.75.
            // That gives 1, 0.75, 0.5 and 0.25 times 0.8, which is 0.8, 0.6, 0.4 and 0.2, each
            // lasting 1/4 = 0.25 s. The curve's own impulse keeps duration 1, so the steps do not
            // overwrite it. Amplitudes are rounded to 3 places to absorb float error.
            Load.Effects.PlayAmbientHapticCurve(curve, Main.Generator.transform);
            Engine.Run(1.1f);
            Assert.Equal(new[] { 0.8f, 0.6f, 0.4f, 0.2f }, impulses.Skip(1).Select(i => (float)System.Math.Round(i.impulse.Amplitude, 3)));
            Assert.All(impulses.Skip(1), i => Assert.Equal(0.25f, i.impulse.Duration));
            Assert.Equal(1f, curve.Impulse.Duration);
        }

        [Fact]
        public void Audio_SetsClipPitchAndStoredVolumes_ReturnsWhenTheClipEndsAtItsPitch()
        {
            GamePlayerPrefs.SetCurrentMasterVolume(0.8f);
            GamePlayerPrefs.SetCurrentSFXVolume(0.5f);
            var sound = Scenes.Sound("Chime", 1f);
            sound.Pitch = 2f;
            sound.Volume = 0.5f;
            Load.Audio.PlaySound(sound, new Vector3(1f, 0f, 0f));
            var source = Sounds.Single(s => s.clip.name == "Chime");
            Assert.Equal(2f, source.pitch);
            // Volume is master 0.8 × SFX 0.5 × sound 0.5 = 0.2.
            Near(0.2f, source.volume, 0.0001f);
            Assert.True(source.isPlaying);
            // The 1 s clip at pitch 2 lasts 0.5 s, so the object is still active at 0.46 s and has
            // been returned by 0.52 s.
            Engine.Run(0.46f);
            Assert.True(source.gameObject.activeSelf);
            Engine.Run(0.06f);
            Assert.False(source.gameObject.activeSelf);
        }

        [Fact]
        public void Audio_FollowingSoundReturnsWhenItsTargetIsDestroyed()
        {
            var target = Scenes.Object("Target", new Vector3(2f, 0f, 0f));
            target.SetActive(true);
            // Spawned through Load's own pool at priority 4 and bound to the target by SetAudio,
            // so it takes the target's position.
            var audio = Load.Pooling.SpawnObject<AudioPooledObject>(Engine.Get<GameObject>(Load.Audio, "_audioObject"), 4, Vector3.zero, Quaternion.identity, 60f, PoolTpe.SFX);
            audio.SetAudio(Scenes.Sound("Hum", 10f), target.transform);
            Near(target.transform.position, audio.transform.position);
            Object.Destroy(target);
            // The 10 s clip is far from over, so the return within 0.06 s comes from the target
            // being destroyed.
            Engine.Run(0.06f);
            Assert.False(audio.gameObject.activeSelf);
        }

        [Fact]
        public void Settings_StoredThroughPlayerPrefs_ReadBackOnLoad_DefaultsWhereNothingIsStored()
        {
            // With nothing stored, the getters give these defaults.
            Assert.Equal((1f, 1f, 1f, false, "", AntialiasingMode.SubpixelMorphologicalAntiAliasing),
                (GamePlayerPrefs.CurrentMasterVolume, GamePlayerPrefs.CurrentSFXVolume, GamePlayerPrefs.CurrentVoiceVolume, GamePlayerPrefs.CurrentChatToggle, GamePlayerPrefs.CurrentMicInputDevice, GamePlayerPrefs.CurrentAntialiasingMode));

            GamePlayerPrefs.SetCurrentMasterVolume(0.3f);
            GamePlayerPrefs.SetCurrentSFXVolume(0.4f);
            GamePlayerPrefs.SetCurrentVoiceVolume(0.5f);
            GamePlayerPrefs.SetCurrentChatToggle(true);
            GamePlayerPrefs.SetCurrentMicInputDevice("Headset");
            GamePlayerPrefs.SetCurrentAntialiasingMode(AntialiasingMode.None);
            // Written straight to PlayerPrefs after the setter ran. The 0.6 read on load shows the
            // loader reads stored prefs, not the values held in memory.
            PlayerPrefs.SetFloat("MasterVolume", 0.6f);

            var loader = Scenes.Object("Loader");
            loader.AddComponent<GamePlayerPrefsLoader>();
            loader.SetActive(true);
            Assert.Equal((0.6f, 0.4f, 0.5f, true, "Headset", AntialiasingMode.None),
                (GamePlayerPrefs.CurrentMasterVolume, GamePlayerPrefs.CurrentSFXVolume, GamePlayerPrefs.CurrentVoiceVolume, GamePlayerPrefs.CurrentChatToggle, GamePlayerPrefs.CurrentMicInputDevice, GamePlayerPrefs.CurrentAntialiasingMode));

            // A stored 5 reads back as false, so the toggle is not read as true for any nonzero
            // int.
            PlayerPrefs.SetInt("ChatToggle", 5);
            GamePlayerPrefs.InitializeAllValues();
            Assert.False(GamePlayerPrefs.CurrentChatToggle);
        }

        [Fact]
        public void SaveSlots_SaveLoadRemove_AMissingSlotLeavesTheDataAlone()
        {
            var data = new GameSaveData();
            // Slot 7 gets its own file, whose name SaveFileName gives.
            SaveSystem.SaveGameData(data, 7);
            Assert.True(File.Exists(SaveSystem.SaveFileName(7)));
            GameSaveData loaded = null;
            Assert.True(SaveSystem.LoadGameData(7, ref loaded));
            Assert.NotNull(loaded);

            SaveSystem.RemoveSaveData(7);
            Assert.False(File.Exists(SaveSystem.SaveFileName(7)));
            // Loading a removed slot returns false and leaves the ref argument as it was, not
            // null.
            Assert.False(SaveSystem.LoadGameData(7, ref data));
            Assert.NotNull(data);
        }

        [Fact]
        public void SceneFlow_MainLoadsOnStart_TheVolumeStartsBlackFadesInAndFadesOut()
        {
            // Reset again so that only the Load scene is built, with no active scene until its
            // first frame.
            Engine.Reset();
            var load = Scenes.BuildLoad();
            // Exposure starts at -10. After the first frame Main is active, and the fade-in runs
            // to 0 over about 1 s, near -5 half way.
            Assert.Equal(-10f, load.Exposure.postExposure.value);
            Assert.Null(SceneManager.GetActiveScene().name);
            Engine.Step(Frame);
            Assert.Equal("Main", SceneManager.GetActiveScene().name);
            Engine.Run(0.5f);
            Near(-4.8f, load.Exposure.postExposure.value, 0.3f);
            Engine.Run(0.6f);
            Assert.Equal(0f, load.Exposure.postExposure.value);

            // Fade runs the other way, from 0 back to -10 over about the same span.
            load.Volume.StartCoroutine(load.Volume.Fade());
            Engine.Run(0.5f);
            Near(-5f, load.Exposure.postExposure.value, 0.3f);
            Engine.Run(0.6f);
            Assert.Equal(-10f, load.Exposure.postExposure.value);
        }
    }
}
