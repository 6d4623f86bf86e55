/*
 * Runs the example as a console program: it builds each scene through Scenes, advances time
 * through Engine in fixed 0.02 s frames, drives the player's input and interactables, and prints
 * one line per observation. Main runs ten numbered stages in order, and each later stage depends
 * on the state the earlier ones leave behind. The static fields load and main are set in stages 2
 * and 3 and are then read by Effects, Helpers, ZoneCloses and the reading-back helpers. The
 * counters are shared too: Walk fills steps and swaps, and the activeSceneChanged handler fills
 * sceneLoads. Reading back passes member names as strings to Engine.Get, so those strings must
 * match the components' fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Nordetor.Interfaces;
using Nordetor.Management;
using Nordetor.Management.Interfaces;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Nordetor.Example
{
    /// <summary>
    /// Plays the engine's part: builds each scene's objects, steps frames at a fixed time, holds
    /// the player's keys and presses interact, printing what the objects hold after each step.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// One frame in seconds, giving 50 frames per simulated second. For example, Walk(3f) runs
        /// Mathf.RoundToInt(3 / 0.02) = 150 steps.
        /// </summary>
        private const float Frame = 0.02f;
        /// <summary>
        /// Both stay null until stages 2 and 3 assign them. Calling Effects, Helpers, ZoneCloses or
        /// a reading-back helper before that dereferences null.
        /// </summary>
        private static Scenes.Load load;
        private static Scenes.Main main;
        /// <summary>
        /// steps counts legs that finished a step during Walk, and swaps counts changes of the leg
        /// supervisor's active set. sceneLoads counts every active-scene change.
        /// </summary>
        private static int steps, swaps, sceneLoads;

        public static void Main()
        {
            // Invariant culture makes F2 numbers and printed vectors use a dot as the decimal
            // separator whatever the machine's locale is.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // Engine is reset before the game assembly's initialize-on-load methods run, so every
            // run starts from the same state before any scene exists.
            Engine.Reset();
            Engine.RunInitializeOnLoadMethods(typeof(PlayerController).Assembly);
            // The handler is registered before any scene is built, so the splash's own switch to
            // Load is counted as well.
            SceneManager.activeSceneChanged += (previous, next) => sceneLoads++;

            Print("1 Splash", "");
            var splash = Scenes.BuildSplash();
            // The loop has no frame limit and ends only when the active scene is named Load, which
            // is the _sceneName given to the splash supervisor. Every 25th frame, i.e. every 0.5
            // s, it prints the fade and scale.
            for (int i = 1; SceneManager.GetActiveScene().name != "Load"; i++)
            {
                Engine.Step(Frame);
                if (i % 25 == 0) Print("  splash", $"t={Time.time:F2} alpha={splash.Canvas.alpha:F2} scale={splash.Rect.localScale.x:F2}");
            }
            Print("  active scene", SceneManager.GetActiveScene().name);

            Print("2 Load", "");
            load = Scenes.BuildLoad();
            // This value is read right after the Load roots wake and before any frame has run, so
            // it shows the exposure set on awake.
            Print("  exposure on awake", load.Exposure.postExposure.value);
            Print("  settings loaded", $"master={GamePlayerPrefs.CurrentMasterVolume} sfx={GamePlayerPrefs.CurrentSFXVolume} aa={GamePlayerPrefs.CurrentAntialiasingMode}");
            Engine.Step(Frame);
            Print("  active scene", SceneManager.GetActiveScene().name);
            // A full second of frames passes before exposure is read again, so the two values
            // bracket the fade-in.
            Engine.Run(1f);
            Print("  exposure after fade-in", load.Exposure.postExposure.value);
            Print("  pools", string.Join(" ", Pools().Select(p => $"{p.PoolType}(cap {p.MaxPoolObjects}, {p.ActiveObjectLists.Length} priorities)")));

            Print("3 Main", "");
            main = Scenes.BuildMain();
            // One frame runs before the heights are read, so the tree and metal node have had a
            // frame to settle against the ground.
            Engine.Step(Frame);
            Print("  tree/metal height after ground snap", $"{main.Wood.transform.position.y:F2} / {main.Metal.transform.position.y:F2}");
            Print("  gradient map", $"{main.Sdf.currentGradientMap.name} accent={main.Sdf.currentColor}");
            Print("  trackers in use", TrackersInUse());

            Print("4 Walk (hold W, then release)", "");
            // The move action is set to (0, 1), the forward input, for 3 s. It is then set to zero
            // for 2 s so the slowdown shows.
            main.Move.SetDeviceValue(new Vector2(0f, 1f));
            Walk(3f);
            Print("  holding W", $"position={main.Player.transform.position} facing={main.Player.transform.forward} speed={main.PlayerBody.linearVelocity.magnitude:F2}");
            main.Move.SetDeviceValue(Vector2.zero);
            Walk(2f);
            Print("  released", $"position={main.Player.transform.position} speed={main.PlayerBody.linearVelocity.magnitude:F2}");
            // These counters add up over both walks, not just the last one.
            Print("  legs", $"steps landed={steps} set swaps={swaps}");

            Print("5 Pick up", "");
            // Interact never calls Activate when GetCanActivate refuses. The second wood call
            // therefore shows whether a node accepts a repeat pick.
            Print("  wood", Interact(main.Wood));
            Print("  metal", Interact(main.Metal));
            Print("  wood again", Interact(main.Wood));
            Print("  carried", main.PlayerManager.CurrentRescourceCount);
            var treeStart = main.Wood.transform.position;
            Engine.Run(0.5f);
            // main.Metal == null uses Unity's overloaded equality, which is also true once the
            // object has been destroyed.
            Print("  tree pushed away from player", $"moved {main.Wood.transform.position - treeStart} metal gone={main.Metal == null}");
            Engine.Run(5f);
            Print("  tree gone 5 s later", main.Wood == null);

            Print("6 Deposit", "");
            // Fuel is read before and after the deposit so the change can be printed as a pair.
            float fuelBefore = Fuel();
            Print("  deposit", Interact(main.Deposit));
            Print("  fuel", $"{fuelBefore:F2} -> {Fuel():F2}, pylons stacked={main.Generator.PylonsLeft}, carried={main.PlayerManager.CurrentRescourceCount}");
            Print("  deposit with nothing carried", Interact(main.Deposit));
            Print("  take pylon from holder", Interact(main.PylonHolder));
            Engine.Step(Frame);
            Print("  take pylon again", Interact(main.PylonHolder));
            Print("  player's pylons", main.PlayerManager.CurrentPylonCount);

            Print("7 Placed pylon", "");
            // This reads the global _ObjectPosition vector array and prints entry 0 next to the
            // tracker count.
            var tracked = Shader.GetGlobalVectorArray("_ObjectPosition")[0];
            Print("  trackers in use before", $"{TrackersInUse()}, shader position[0]={tracked}");
            Print("  pick up placed pylon", Interact(main.PylonInteractor));
            // Unity's Destroy takes effect at the end of a frame, so a frame is stepped before the
            // null and count checks.
            Engine.Step(Frame);
            Print("  trackers in use after", $"{TrackersInUse()}, pylon gone={main.Pylon == null}, player's pylons={main.PlayerManager.CurrentPylonCount}");

            // These stages reuse load and main and the state left above. ZoneCloses kills the
            // player, so it must run last.
            Effects();
            Helpers();
            ZoneCloses();
        }

        private static void Effects()
        {
            Print("8 Effects, audio, settings, saves", "");
            // The ray starts 5 m above the origin and masks only layer 6 (1 << 6 = 64). The ground
            // box's top sits at y = 0, so the ray hits it at 5 m.
            Physics.Raycast(new Vector3(0f, 5f, 0f), Vector3.down, out var groundHit, 10f, 1 << Scenes.GroundLayer);
            load.Effects.PlayHitReatcion(HitReactionTypes.Light, groundHit);
            // LastSound and LastEffect read the newest active entries of the SFX and VFX pools.
            Print("  hit on ground", $"sound={LastSound().clip.name} effect={LastEffect().visualEffectAsset.name} facing={LastEffect().transform.forward}");
            // The ray over the ice block at (20, 0.5, 20) masks layer 7. IceMaterial has no
            // MaterialHitReaction in the Light block built by Scenes.BuildLoad.
            Physics.Raycast(new Vector3(20f, 5f, 20f), Vector3.down, out var iceHit, 10f, 1 << Scenes.PropLayer);
            load.Effects.PlayHitReatcion(HitReactionTypes.Light, iceHit);
            Print("  hit on ice (no entry)", $"sound={LastSound().clip.name} effect={LastEffect().visualEffectAsset.name}");

            load.Effects.PoolDecal(2f, Vector3.zero, Quaternion.identity, 1f);
            // First throws if no DecalProjector is active, so this read must follow PoolDecal.
            var decal = Engine.Live<UnityEngine.Rendering.Universal.DecalProjector>().First(d => d.gameObject.activeSelf);
            Print("  decal", $"size={decal.size}");
            // The decal is read at 0.9 s and again at 1.1 s, one reading on each side of one
            // second.
            Engine.Run(0.9f);
            Print("  decal at 0.9 s", $"fade={decal.fadeFactor:F2}");
            Engine.Run(0.2f);
            Print("  decal after 1.1 s", $"back in pool={!decal.gameObject.activeSelf}");

            // The linear curve maps t to t over 0..1, so its value at 0.5 is 0.5.
            var curve = new PropertyValue { exampleValue = "_Glow", curve = AnimationCurve.Linear(0f, 0f, 1f, 1f), meshRenderer = main.Helpers.ColourRenderer };
            load.Effects.StartPropertyValueSequence(curve);
            Engine.Run(0.5f);
            Print("  property curve at 0.5 s", $"_Glow={Block(main.Helpers.ColourRenderer).GetFloat("_Glow"):F2} in use={curve.isInUse}");
            Engine.Run(0.6f);
            Print("  property curve after 1.1 s", $"_Glow={Block(main.Helpers.ColourRenderer).GetFloat("_Glow"):F2} in use={curve.isInUse}");

            var impulses = new List<float>();
            // Each impulse the manager raises appends its amplitude. The curve falls as 1 - t and
            // is split into Steps = 4.
            load.Effects.PlayAmbientHapticClientAction += (impulse, location) => impulses.Add(impulse.Amplitude);
            load.Effects.PlayAmbientHapticCurve(new AmbientHapticCurve { HapticCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f), Steps = 4, Impulse = new AmbientHapticImpulse { Amplitude = 1f, Duration = 1f } }, main.Generator.transform);
            // 1.1 s covers the whole one-second curve plus one margin period.
            Engine.Run(1.1f);
            Print("  haptic curve", string.Join(" ", impulses.Select(a => a.ToString("F2"))));

            // Sound("Chime", 1f) is a one-second clip. At pitch 2 it plays for 0.5 s, so the 0.6 s
            // run passes its end.
            var sound = Scenes.Sound("Chime", 1f);
            sound.Pitch = 2f;
            sound.Volume = 0.5f;
            load.Audio.PlaySound(sound, Vector3.zero);
            var source = LastSound();
            Print("  sound", $"clip={source.clip.name} pitch={source.pitch} volume={source.volume} playing={source.isPlaying}");
            Engine.Run(0.6f);
            Print("  sound after 0.6 s", $"back in pool={!source.gameObject.activeSelf}");

            GamePlayerPrefs.SetCurrentMasterVolume(0.8f);
            GamePlayerPrefs.SetCurrentChatToggle(true);
            GamePlayerPrefs.SetCurrentMicInputDevice("Headset");
            // Scenes.Object makes a root inactive, so the loader's Awake waits until SetActive and
            // then reads the values just written. Voice volume is not set in this stage.
            var loader = Scenes.Object("Player Prefs Loader");
            loader.AddComponent<GamePlayerPrefsLoader>();
            loader.SetActive(true);
            Print("  settings loaded back", $"master={GamePlayerPrefs.CurrentMasterVolume} chat={GamePlayerPrefs.CurrentChatToggle} mic={GamePlayerPrefs.CurrentMicInputDevice} voice={GamePlayerPrefs.CurrentVoiceVolume}");

            var data = new GameSaveData();
            SaveSystem.SaveGameData(data, 0);
            // data is passed by ref, so a load can replace it. Removing slot 0 makes the second
            // LoadGameData the check that the removal worked.
            bool loaded = SaveSystem.LoadGameData(0, ref data);
            SaveSystem.RemoveSaveData(0);
            Print("  slot 0", $"saved and loaded={loaded}, removed, loaded again={SaveSystem.LoadGameData(0, ref data)}");
        }

        private static void Helpers()
        {
            Print("9 Helpers", "");
            var h = main.Helpers;
            h.Colour.SetColour(new Color(0.2f, 0.4f, 0.6f));
            // Index 1 of the _colours array from Scenes.BuildHelpers is (0, 1, 0).
            h.ColourArray.SetColour(1);
            // Each colour is read from its renderer's property block through Block, not from the
            // material.
            Print("  colours", $"set={Block(h.ColourRenderer).GetColor("_BaseColor")} array[1]={Block(h.ArrayRenderer).GetColor("_BaseColor")} lerp at 0.25={Block(h.LerpRenderer).GetColor("_BaseColor")}");
            var hit = new ShaderMaterialPropertyBlock.AnimationParams { Key = "_Hit", Index = 0 };
            // The same _Hit animation starts twice, 0.3 s apart. The read comes 0.5 s after the
            // first start, where the group's curve peaks before the (0, 0.8) remap in
            // Scenes.FeedbackGroups.
            h.Feedback.PlayFeedback(hit);
            Engine.Run(0.3f);
            h.Feedback.PlayFeedback(hit);
            Engine.Run(0.2f);
            Print("  overlapping feedback", $"_Hit={Block(h.FeedbackRenderer).GetFloat("_Hit"):F2} (limits 0..1)");
            // FindIndex returns -1 when no flicker object is active.
            var shown = Array.FindIndex(h.FlickerObjects, o => o.activeSelf);
            var children = Enumerable.Range(0, h.Spacer.transform.childCount).Select(i => h.Spacer.transform.GetChild(i).localPosition.x.ToString("F2"));
            Print("  transforms", $"flicker shows {shown}, children at {string.Join(" ", children)}, bar z={h.BarFill.localScale.z:F2}, sine x={h.SinWave.transform.localScale.x:F3} at t={Time.time:F2}");
            // AddForce defaults to ForceMode.Force. 0.2 s at 0.02 s frames is the ten steps the
            // printout counts.
            h.HeldBody.AddForce(new Vector3(0f, 500f, 0f));
            Engine.Run(0.2f);
            Print("  held / parented", $"held at {h.Held.transform.localPosition} after a push and 10 physics steps, parent={h.Parented.parent.name}");
            // By now more than the projectile's 1 s _DestroyTime has passed since the helpers
            // woke.
            Print("  visibility", $"toggle active={h.Toggle.gameObject.activeSelf} projectile gone={h.Projectile == null} editor-only gone={h.EditorOnly == null}");
        }

        private static void ZoneCloses()
        {
            Print("10 The zone closes", "");
            // The 60 s clip is long enough to still be playing at the reload, about seven seconds
            // after the death.
            load.Audio.PlaySound(Scenes.Sound("Wind", 60f), Vector3.zero);
            int deaths = 0;
            main.PlayerManager.PlayerDeathAction += () => deaths++;
            // The loop has no frame limit and ends only when IsPlayerDead becomes true. Every
            // 200th frame, i.e. every 4 s, it prints the zone readings.
            for (int i = 1; !main.PlayerManager.IsPlayerDead; i++)
            {
                Engine.Step(Frame);
                if (i % 200 == 0) Print("  zone", $"fuel={Fuel():F2} zone scale={main.Zone.transform.localScale.x:F2} shader radius={Shader.GetGlobalFloat("_MainObjectRadius"):F2} smoke rate={main.Smoke.GetFloat("spawnRate"):F1}");
            }
            // One more frame lets the death handlers and the player's destruction take effect
            // before the checks below.
            Engine.Step(Frame);
            Print("  player dead", $"deaths={deaths} player object gone={main.Player == null}");
            // 2.1 s passes the camera rig's 2 s _animationTime.
            Engine.Run(2.1f);
            Print("  camera glided", $"position={main.Camera.transform.position} size={main.Camera.orthographicSize:F2}");
            // The counts taken here let the last lines report only the scene loads and pool use
            // caused by the reload.
            int loadsBefore = sceneLoads, activeBefore = Pools().Sum(p => p.ActiveObjectLists.Sum(l => l.Count));
            Engine.Run(3.8f);
            Print("  camera held", $"position={main.Camera.transform.position} exposure={load.Exposure.postExposure.value:F2}");
            Engine.Run(1.3f);
            Print("  faded to black", $"exposure={load.Exposure.postExposure.value:F2} scene loads={sceneLoads - loadsBefore} active={SceneManager.GetActiveScene().name}");
            Print("  pooled objects active", $"{activeBefore} before the reload, {Pools().Sum(p => p.ActiveObjectLists.Sum(l => l.Count))} after");
        }

        #region Reading back
        /// <summary>
        /// Steps Mathf.RoundToInt(seconds / Frame) frames. A landed step is a leg whose isLegMoving
        /// went from true to false between two frames. A swap is a frame whose CurrentActiveSet
        /// array is a different reference from the previous frame's.
        /// </summary>
        private static void Walk(float seconds)
        {
            var active = Engine.Get<LegController[]>(main.LegSupervisor, "CurrentActiveSet");
            // ToDictionary needs distinct keys. Set1 and Set2 hold the four separate legs made by
            // Scenes.Leg.
            var moving = main.Set1.Concat(main.Set2).ToDictionary(l => l, l => l.isLegMoving);
            for (int i = 0; i < Mathf.RoundToInt(seconds / Frame); i++)
            {
                Engine.Step(Frame);
                // ToList copies the keys first because the loop writes into the same dictionary.
                foreach (var leg in moving.Keys.ToList())
                {
                    if (moving[leg] && !leg.isLegMoving) steps++;
                    moving[leg] = leg.isLegMoving;
                }
                var now = Engine.Get<LegController[]>(main.LegSupervisor, "CurrentActiveSet");
                // The != here compares array references, not contents.
                if (now != active) swaps++;
                active = now;
            }
        }

        private static string Interact(IInteractable interactable)
        {
            // GetCanActivate sets type in both outcomes, so refusals also report the interact
            // type.
            if (!interactable.GetCanActivate(out InteractType type)) return $"refused ({type})";
            interactable.Activate();
            return $"activated ({type})";
        }

        /// <summary>
        /// Reads the Load scene's pooling manager, so load must already be set.
        /// </summary>
        private static List<PooledObjectInfo> Pools() => Engine.Get<List<PooledObjectInfo>>(load.Pooling, "ObjectPools");

        private static T Last<T>(PoolTpe type) where T : Component
        {
            var pool = Pools().Find(p => p.PoolType == type);
            // SelectMany flattens the priority lists in order, so Last returns the final entry of
            // the last non-empty list. It throws if every list is empty, and Cast throws if an
            // entry is not a T.
            return pool.ActiveObjectLists.SelectMany(l => l).Cast<T>().Last();
        }

        private static AudioSource LastSound() => Engine.Get<AudioSource>(Last<AudioPooledObject>(PoolTpe.SFX), "source");
        private static UnityEngine.VFX.VisualEffect LastEffect() => Engine.Get<UnityEngine.VFX.VisualEffect>(Last<VFXPooledObject>(PoolTpe.VFX), "_visualEffect");
        private static float Fuel() => Engine.Get<float>(main.Generator, "currentFeulAmount");
        private static int TrackersInUse() => main.Trackers.Count(t => t.IsFollowActive);

        private static MaterialPropertyBlock Block(Renderer renderer)
        {
            // A fresh block filled from the renderer returns only what was last set on that
            // renderer.
            var block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);
            return block;
        }

        /// <summary>
        /// A zero-length string value prints a "== step" heading. Any other value prints "step:
        /// value" through its ToString.
        /// </summary>
        private static void Print(string step, object value) => Console.WriteLine(value is string s && s.Length == 0 ? "== " + step : $"{step}: {value}");
        #endregion Reading back
    }
}
