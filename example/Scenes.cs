/*
 * Builds the example's scenes in code. Each Build method creates GameObjects, adds the game's
 * components, fills their serialized fields by name through Add and Set, and returns a holder of
 * references for Program to read back. Object creates roots inactive and places children under
 * them, so no Awake or OnEnable runs until Activate switches the roots on together after every
 * field is set. Objects never passed to Activate, such as the pooled prefabs, stay inactive.
 * Component types and field names the code cannot name directly are reached by reflection, so
 * every string must match a member of the game's components.
 */
using System;
using Nordetor.Interfaces;
using Nordetor.Management;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.VFX;

namespace Nordetor.Example
{
    /// <summary>
    /// The objects the game's scenes would hold, each component with the values an inspector would
    /// give. Roots are built inactive and woken together, as a scene load does; prefabs stay
    /// inactive.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Masks are 1 &lt;&lt; layer, so the ground mask is 64 and the prop mask is 128.
        /// </summary>
        public const int GroundLayer = 6;
        public const int PropLayer = 7;
        /// <summary>
        /// GroundMaterial and MetalMaterial each have an entry in the Light hit-reaction block
        /// below. IceMaterial has none.
        /// </summary>
        public static readonly PhysicsMaterial GroundMaterial = new PhysicsMaterial("Ground");
        public static readonly PhysicsMaterial MetalMaterial = new PhysicsMaterial("Metal");
        public static readonly PhysicsMaterial IceMaterial = new PhysicsMaterial("Ice");

        #region Splash
        public class Splash
        {
            public SplashScreenSupervisor Supervisor;
            public CanvasGroup Canvas;
            public RectTransform Rect;
        }

        /// <summary>
        /// The canvas is switched off before the supervisor is added, so its fields are set before
        /// it wakes. The fade curve rises from 0 to 1 by 0.3 and then holds. The scale curve falls
        /// linearly from 0.5 to 0 over 0..1.
        /// </summary>
        public static Splash BuildSplash()
        {
            // Passing typeof(RectTransform) makes the object's transform a RectTransform, so the
            // cast below succeeds.
            var canvas = new GameObject("Splash Canvas", typeof(RectTransform));
            canvas.SetActive(false);
            var splash = new Splash { Canvas = canvas.AddComponent<CanvasGroup>(), Rect = (RectTransform)canvas.transform };
            // _sceneName must equal the name Program's splash loop waits for.
            splash.Supervisor = Add<SplashScreenSupervisor>(canvas, ("_sceneName", "Load"), ("_canvasGroup", splash.Canvas), ("_rectTransform", splash.Rect), ("_animationTime", 2f),
                ("_fadeAnimation", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.3f, 1f), new Keyframe(1f, 1f))), ("_scaleAnimation", AnimationCurve.Linear(0f, 0.5f, 1f, 0f)));
            canvas.SetActive(true);
            return splash;
        }
        #endregion Splash

        #region Load
        public class Load
        {
            public GamePoolingManager Pooling;
            public GameEffectsManager Effects;
            public GameAudioManager Audio;
            public SceneVolumeManager Volume;
            public ColorAdjustments Exposure;
            public GameSceneManager SceneManager;
        }

        /// <summary>
        /// Every root stays inactive until the single Activate call at the end.
        /// </summary>
        public static Load BuildLoad()
        {
            var load = new Load();
            var prefs = Object("Player Prefs Loader");
            prefs.AddComponent<GamePlayerPrefsLoader>();

            var pooling = Object("Pooling");
            // SFX and VFX get a 16-object cap over five priority levels capped 4, 4, 4, 4 and 8.
            // Decal and Generic get a 4-object cap with one level of 4.
            load.Pooling = Add<GamePoolingManager>(pooling, ("poolData", new[]
            {
                Pool(PoolTpe.SFX, 16, 4, 4, 4, 4, 8),
                Pool(PoolTpe.VFX, 16, 4, 4, 4, 4, 8),
                Pool(PoolTpe.Decal, 4, 4),
                Pool(PoolTpe.Generic, 4, 4),
            }));

            // The three prefabs are never passed to Activate, so they stay inactive. Each pooled
            // component is handed its companion component, which is created while the argument
            // list is built.
            var audioPrefab = Object("Pooled Audio");
            Add<AudioPooledObject>(audioPrefab, ("source", audioPrefab.AddComponent<AudioSource>()));
            var effectPrefab = Object("Pooled Effect");
            Add<VFXPooledObject>(effectPrefab, ("_visualEffect", effectPrefab.AddComponent<VisualEffect>()));
            var decalPrefab = Object("Pooled Decal");
            Add<DecalPooledObject>(decalPrefab, ("_decal", decalPrefab.AddComponent<DecalProjector>()));

            var effects = Object("Effects");
            load.Effects = Add<GameEffectsManager>(effects, ("_VisualFXObject", effectPrefab), ("_decalObject", decalPrefab), ("_hitReactionBlocks", new[]
            {
                new HitReactionBlockDefinition
                {
                    // Only the Light type is defined, with ground and metal entries. Each entry's
                    // sound lasts 0.5 s, which is 22050 samples.
                    _HitReactionType = HitReactionTypes.Light,
                    _MaterialHitReactions = new[]
                    {
                        new MaterialHitReaction { HitMaterial = GroundMaterial, LayerAudio = Sound("Ground Hit", 0.5f), LayerVFX = Effect("Dust") },
                        new MaterialHitReaction { HitMaterial = MetalMaterial, LayerAudio = Sound("Metal Hit", 0.5f), LayerVFX = Effect("Sparks") },
                    },
                },
            }));

            var audio = Object("Audio");
            // The audio manager is given the inactive pooled-audio prefab.
            load.Audio = Add<GameAudioManager>(audio, ("_audioObject", audioPrefab));

            var volume = Object("Volume");
            var profile = new VolumeProfile();
            // Exposure is the ColorAdjustments override that Program reads postExposure from.
            load.Exposure = profile.Add<ColorAdjustments>();
            volume.AddComponent<Volume>().profile = profile;
            // The Volume component is added first, so it is already present when
            // SceneVolumeManager is added.
            load.Volume = volume.AddComponent<SceneVolumeManager>();

            var scenes = Object("Scene Manager");
            load.SceneManager = scenes.AddComponent<GameSceneManager>();

            // SetActive(true) wakes the roots one after another in this argument order.
            Activate(prefs, pooling, effects, audio, volume, scenes);
            return load;
        }

        /// <summary>
        /// Creates one PriorityData per cap, in argument order.
        /// </summary>
        private static GamePoolingManager.PoolData Pool(PoolTpe type, int maxObjects, params int[] priorityCaps)
        {
            return new GamePoolingManager.PoolData
            {
                PoolType = type,
                MaxObjects = maxObjects,
                PriorityData = Array.ConvertAll(priorityCaps, cap => new GamePoolingManager.PriorityData { MaxObjects = cap }),
            };
        }
        #endregion Load

        #region Main
        public class Main
        {
            public BoxCollider Ground;
            public BoxCollider Ice;
            public PlayerManager PlayerManager;
            public PlayerController Player;
            public Rigidbody PlayerBody;
            public InputAction Move;
            public LegSupervisor LegSupervisor;
            public LegController[] Set1, Set2;
            public CameraController CameraRig;
            public Camera Camera;
            public Transform DeathPose;
            public SDFpositions Sdf;
            public PositionFollow[] Trackers;
            public ZoneSupervisor Zone;
            public GeneratorSupervisor Generator;
            public VisualEffect Smoke;
            public GeneratorPylonHolder PylonHolder;
            public DepositRescource Deposit;
            public WoodRescourceNodeComponent Wood;
            public MetalRescourceNodeComponent Metal;
            public PylonSupervisor Pylon;
            public PylonInteractor PylonInteractor;
            public Helpers Helpers;
        }

        /// <summary>
        /// Builds the play area: ground, ice, the player with legs, the camera rig, the zone, the
        /// SDF trackers, the generator, resources, a pylon and the helper objects. Everything wakes
        /// together in the final Activate call.
        /// </summary>
        public static Main BuildMain()
        {
            var main = new Main();
            var ground = Object("Ground");
            ground.layer = GroundLayer;
            main.Ground = ground.AddComponent<BoxCollider>();
            // A 200 x 1 x 200 box centred at y = -0.5 puts the ground's top face at y = 0.
            main.Ground.center = new Vector3(0f, -0.5f, 0f);
            main.Ground.size = new Vector3(200f, 1f, 200f);
            main.Ground.sharedMaterial = GroundMaterial;

            var ice = Object("Ice Block", new Vector3(20f, 0.5f, 20f));
            ice.layer = PropLayer;
            // The default 1 x 1 x 1 box placed at y = 0.5 spans y 0..1, so the ice sits on the
            // ground.
            main.Ice = ice.AddComponent<BoxCollider>();
            main.Ice.sharedMaterial = IceMaterial;

            var player = Object("Player", new Vector3(0f, 1f, 0f));
            main.PlayerBody = player.AddComponent<Rigidbody>();
            main.Player = player.AddComponent<PlayerController>();
            main.Move = InputSystem.actions.AddAction("Move");
            // The controller wraps main.Move, which Program uses to drive walking.
            main.Player.moveAction = new InputActionProperty(main.Move);
            Set(main.Player, ("_maxPlayerSpeed", 3f), ("_forwardsAngle", 45f));
            // Each set pairs opposite corners. Set1 is front-left and back-right, and Set2 is
            // front-right and back-left.
            main.Set1 = new[] { Leg(player, "Leg FL", -0.6f, 0.6f), Leg(player, "Leg BR", 0.6f, -0.6f) };
            main.Set2 = new[] { Leg(player, "Leg FR", 0.6f, 0.6f), Leg(player, "Leg BL", -0.6f, -0.6f) };
            main.LegSupervisor = Add<LegSupervisor>(player, ("Set1", main.Set1), ("Set2", main.Set2), ("_LegMoveSpeed", 3f), ("_LegStepHeight", 0.5f));
            // The height curve goes 0 to 1 at the midpoint and back to 0.
            main.LegSupervisor.HeightCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));

            var manager = Object("Player Manager");
            main.PlayerManager = manager.AddComponent<PlayerManager>();
            main.PlayerManager.PlayerTransform = player.transform;
            // This is the same 64 mask as 1 << GroundLayer.
            main.PlayerManager._groundLayer = 1 << GroundLayer;

            var rig = Object("Camera Rig");
            // Placed at local (0, 10, -10) and pitched 45 degrees down, the camera looks along (0,
            // -0.71, 0.71), so its view meets y = 0 at the rig origin.
            var camera = Object("Camera", new Vector3(0f, 10f, -10f), rig.transform);
            camera.transform.localRotation = Quaternion.Euler(45f, 0f, 0f);
            main.Camera = camera.AddComponent<Camera>();
            main.Camera.orthographicSize = 8f;
            // The death pose is its own root, 30 m up and pitched 90 degrees to look straight
            // down. It is listed in Activate below.
            main.DeathPose = Object("Death Pose", new Vector3(0f, 30f, 0f)).transform;
            main.DeathPose.rotation = Quaternion.Euler(90f, 0f, 0f);
            main.CameraRig = Add<CameraController>(rig, ("_camera", main.Camera), ("_deathCameraPosition", main.DeathPose), ("_deathCameraScale", 3f), ("_animationTime", 2f),
                ("_deathAnimationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f)));

            var zone = Object("Zone");
            // The zone starts with _startingTime 30 and _statringScale 30 and has a linear shrink
            // curve.
            main.Zone = Add<ZoneSupervisor>(zone, ("_zoneTransform", zone.transform), ("_startingTime", 30f), ("_statringScale", 30f), ("_shrinkCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f)));

            var sdf = Object("SDF");
            main.Trackers = new PositionFollow[10];
            var slots = new Transform[10];
            for (int i = 0; i < 10; i++)
            {
                // Tracker i's transform fills slot i of objectArray.
                main.Trackers[i] = Object("Tracker " + i, Vector3.zero, sdf.transform).AddComponent<PositionFollow>();
                slots[i] = main.Trackers[i].transform;
            }
            var gradientType = typeof(SDFpositions).GetNestedType("GradientParams", System.Reflection.BindingFlags.NonPublic);
            // Array.CreateInstance gives the array the nested element type, so it fits the
            // gradientMaps field.
            var gradients = Array.CreateInstance(gradientType, 2);
            for (int i = 0; i < 2; i++)
            {
                var gradient = Activator.CreateInstance(gradientType, true);
                // Gradient 0 gets colour (0, 0.5, 1) and gradient 1 gets (1, 0.5, 0). Each has a
                // 256 x 1 texture.
                Set(gradient, ("texture", new Texture2D(256, 1) { name = "Gradient " + i }), ("color", new Color(i, 0.5f, 1f - i)));
                gradients.SetValue(gradient, i);
            }
            main.Sdf = Add<SDFpositions>(sdf, ("objectArray", slots), ("mainObject", zone.transform), ("influence", 0.5f), ("lineWidth", 0.1f), ("radius", 2f), ("gradientMaps", gradients));

            // With the generator at (0, 0, -5), the holder child ends up at world (1, 0, -5) and
            // the deposit at (-1, 0, -5).
            var generator = Object("Generator", new Vector3(0f, 0f, -5f));
            var smoke = Object("Smoke", new Vector3(0f, 2f, 0f), generator.transform);
            main.Smoke = smoke.AddComponent<VisualEffect>();
            var holder = Object("Pylon Holder", new Vector3(1f, 0f, 0f), generator.transform);
            // The icon is not in the Activate list below, so it stays inactive until something
            // enables it.
            var icon = Object("Pylon Icon");
            main.Generator = Add<GeneratorSupervisor>(generator, ("_pylonIcon", icon), ("_pylonHolder", holder.transform), ("_pylonHeight", 0.5f),
                ("_firedAudio", Sound("Fired", 1f)), ("_placedWood", Sound("Placed Wood", 0.5f)), ("_placedMetal", Sound("Placed Metal", 0.5f)),
                ("smokeEffect", main.Smoke), ("_maxFeulAmount", 3f), ("_timeToUseFeul", 8f));
            main.PylonHolder = Add<GeneratorPylonHolder>(holder, ("_gen", main.Generator));
            main.Deposit = Object("Deposit", new Vector3(-1f, 0f, 0f), generator.transform).AddComponent<DepositRescource>();

            var wood = Object("Tree", new Vector3(4f, 1.5f, 4f));
            var woodBody = wood.AddComponent<Rigidbody>();
            // The tree gets its own Rigidbody and a _cutForce of 200.
            main.Wood = Add<WoodRescourceNodeComponent>(wood, ("_treeRigidBody", woodBody), ("_cutForce", 200f));
            Set(main.Wood, ("_rescource", new RescourceDefinition { RescourceType = RescourceType.Feul }), ("_pickedUpAudio", Sound("Chop", 0.5f)), ("_pickedUpEffect", Effect("Leaves")));
            var metal = Object("Metal Node", new Vector3(-4f, 1f, 4f));
            main.Metal = metal.AddComponent<MetalRescourceNodeComponent>();
            // Metal yields a Construction resource and has no Rigidbody.
            Set(main.Metal, ("_rescource", new RescourceDefinition { RescourceType = RescourceType.Construction }), ("_pickedUpAudio", Sound("Clank", 0.5f)), ("_pickedUpEffect", Effect("Sparks")));

            var pylon = Object("Pylon", new Vector3(6f, 0f, -6f));
            main.Pylon = pylon.AddComponent<PylonSupervisor>();
            // The interact child sits one unit above the pylon at (6, 0, -6).
            main.PylonInteractor = Add<PylonInteractor>(Object("Interact", Vector3.up, pylon.transform), ("_sup", main.Pylon));

            var helpers = BuildHelpers(out main.Helpers);
            // Leg, tracker, smoke and helper children are not listed here. They wake with their
            // roots.
            Activate(ground, ice, player, manager, rig, main.DeathPose.gameObject, zone, sdf, generator, wood, metal, pylon, helpers);
            return main;
        }

        /// <summary>
        /// Builds one leg under the body at local (x, 0, z). The IK and foot targets both start 1 m
        /// down and 0.5 m forward. The tip sits under the knee, 2 m forward of the leg.
        /// </summary>
        private static LegController Leg(GameObject body, string name, float x, float z)
        {
            var leg = Object(name, new Vector3(x, 0f, z), body.transform);
            var ik = Object("IK Target", new Vector3(0f, -1f, 0.5f), leg.transform);
            var footTarget = Object("Foot Target", new Vector3(0f, -1f, 0.5f), leg.transform);
            var offset = Object("Foot Offset", new Vector3(0f, 0.5f, 0.5f), leg.transform);
            var knee = Object("Knee", new Vector3(0f, 0f, 1f), leg.transform);
            var tip = Object("Tip", new Vector3(0f, 0f, 1f), knee.transform);
            // No IK solver runs here, so the foot bone is rigged to follow its IK target.
            Add<PositionFollow>(tip, ("_transformToFollow", ik.transform));
            // Each leg gets a 0.5 foot offset, a 0.4 s step sound and a Step Dust effect.
            return Add<LegController>(leg, ("_IKTarget", ik.transform), ("_FootTargetPosition", footTarget.transform), ("_FootTargetPositionOffset", offset.transform),
                ("_Knee", knee.transform), ("_Tip", tip.transform), ("_FootOffset", 0.5f), ("_stepAudio", Sound("Step", 0.4f)), ("_stepEffect", Effect("Step Dust")));
        }
        #endregion Main

        #region Helpers
        /// <summary>One object of each helper component.</summary>
        public class Helpers
        {
            public MeshRenderer ColourRenderer, ArrayRenderer, LerpRenderer, FeedbackRenderer;
            public SetShaderColour Colour;
            public SetShaderColourArray ColourArray;
            public ShaderMaterialPropertyBlock Feedback;
            public SinWaveScale SinWave;
            public SpaceChildren Spacer;
            public HoldPhysicsObjectPosition Held;
            public Rigidbody HeldBody;
            public Transform Parented, NewParent;
            public BarScale Bar;
            public Transform BarFill;
            public ObjectFlicker Flicker;
            public GameObject[] FlickerObjects;
            public VisabilityToggle Toggle;
            public GameObject EditorOnly, Projectile;
        }

        /// <summary>
        /// The helper root is placed at (50, 0, 50). Every helper is its child, so all of them wake
        /// when the root is activated.
        /// </summary>
        private static GameObject BuildHelpers(out Helpers h)
        {
            h = new Helpers();
            var root = Object("Helpers", new Vector3(50f, 0f, 50f));

            var colour = Object("Colour", Vector3.zero, root.transform);
            h.ColourRenderer = colour.AddComponent<MeshRenderer>();
            h.Colour = Add<SetShaderColour>(colour, ("_colourName", "_BaseColor"), ("_meshRenderer", new Renderer[] { h.ColourRenderer }));

            var array = Object("Colour Array", Vector3.zero, root.transform);
            h.ArrayRenderer = array.AddComponent<MeshRenderer>();
            // SetColour(index) has red, green and blue at indices 0 to 2.
            h.ColourArray = Add<SetShaderColourArray>(array, ("_colourName", "_BaseColor"), ("_colours", new[] { new Color(1f, 0f, 0f), new Color(0f, 1f, 0f), new Color(0f, 0f, 1f) }),
                ("_meshRenderer", new Renderer[] { h.ArrayRenderer }));

            var lerp = Object("Colour Lerp", Vector3.zero, root.transform);
            h.LerpRenderer = lerp.AddComponent<MeshRenderer>();
            // The lerp goes from black to white and starts at 0.25.
            Add<SetShaderColourLerp>(lerp, ("_colourName", "_BaseColor"), ("_0Colour", new Color(0f, 0f, 0f)), ("_1Colour", new Color(1f, 1f, 1f)), ("_startingValue", 0.25f),
                ("_meshRenderer", new Renderer[] { h.LerpRenderer }));

            var feedback = Object("Feedback", Vector3.zero, root.transform);
            h.FeedbackRenderer = feedback.AddComponent<MeshRenderer>();
            h.Feedback = Add<ShaderMaterialPropertyBlock>(feedback, ("rend", new Renderer[] { h.FeedbackRenderer }), ("_aniations", FeedbackGroups("_Hit",
                new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f)))));

            var sine = Object("Sine Scale", Vector3.zero, root.transform);
            // A multiply of (1, 0, 0) limits the sine to the x scale, with amplitude 0.5 and
            // period 2.
            h.SinWave = Add<SinWaveScale>(sine, ("_scaleMultiply", new Vector3(1f, 0f, 0f)), ("_amplitude", 0.5f), ("_period", 2f));

            var spacer = Object("Spacer", Vector3.zero, root.transform);
            h.Spacer = Add<SpaceChildren>(spacer, ("_intervil", 0.5f));
            // The spacer gets four children at an interval of 0.5.
            for (int i = 0; i < 4; i++) Object("Child " + i, Vector3.zero, spacer.transform);

            var held = Object("Held", new Vector3(0f, 2f, 0f), root.transform);
            h.HeldBody = held.AddComponent<Rigidbody>();
            // The holding position (0, 2, 0) equals the body's starting local position.
            h.Held = Add<HoldPhysicsObjectPosition>(held, ("_holdingPosition", new Vector3(0f, 2f, 0f)));

            h.NewParent = Object("New Parent", new Vector3(5f, 0f, 0f), root.transform).transform;
            var parented = Object("Parented", Vector3.zero, root.transform);
            // Parented is returned so Program can print which transform its parent became.
            h.Parented = Add<ParentOnAwake>(parented, ("_parent", h.NewParent)).transform;

            var bar = Object("Bar", Vector3.zero, root.transform);
            h.BarFill = Object("Fill", Vector3.zero, bar.transform).transform;
            // The fill transform is the one scaled, starting at 0.4.
            h.Bar = Add<BarScale>(bar, ("_scale", h.BarFill), ("_startingValue", 0.4f));

            var flicker = Object("Flicker", Vector3.zero, root.transform);
            h.FlickerObjects = new GameObject[3];
            for (int i = 0; i < 3; i++) h.FlickerObjects[i] = Object("Light " + i, Vector3.zero, flicker.transform);
            // The flicker cycles three children every 0.5 s.
            h.Flicker = Add<ObjectFlicker>(flicker, ("_flickerTime", 0.5f), ("_objects", h.FlickerObjects));

            h.Toggle = Add<VisabilityToggle>(Object("Toggle", Vector3.zero, root.transform), ("_dealy", 0.1f));
            h.EditorOnly = Object("Editor Only", Vector3.zero, root.transform);
            h.EditorOnly.AddComponent<HideInAplication>();
            h.Projectile = Object("Projectile", Vector3.zero, root.transform);
            // The projectile's destroy time is 1 s from waking.
            Add<DestroyProjectileAfterTime>(h.Projectile, ("_DestroyTime", 1f));
            return root;
        }

        /// <summary>One animation group for a key, holding one animation of the given curve.</summary>
        private static Array FeedbackGroups(string key, AnimationCurve curve)
        {
            // Both nested types are non-public, so the arrays are made with the exact element
            // types the field expects.
            var groupType = typeof(ShaderMaterialPropertyBlock).GetNestedType("PropertyBlockAnimationGroup", System.Reflection.BindingFlags.NonPublic);
            var animationType = typeof(ShaderMaterialPropertyBlock).GetNestedType("PropertyBlockAnimation", System.Reflection.BindingFlags.NonPublic);
            var animations = Array.CreateInstance(animationType, 1);
            var animation = Activator.CreateInstance(animationType, true);
            // This animation lasts 1 s and is remapped to the range 0..0.8.
            Set(animation, ("curve", curve), ("time", 1f), ("reMap", new Vector2(0f, 0.8f)));
            animations.SetValue(animation, 0);
            var group = Activator.CreateInstance(groupType, true);
            Set(group, ("Key", key), ("Animations", animations));
            var groups = Array.CreateInstance(groupType, 1);
            groups.SetValue(group, 0);
            return groups;
        }
        #endregion Helpers

        #region Building
        public static AudioParams Sound(string name, float seconds, int priority = 4)
        {
            // The clip has seconds x 44100 samples, is mono and is not streamed, so 0.5 s gives
            // 22050 samples. The cast truncates any fraction of a sample.
            return new AudioParams { AudioClip = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false), PoolPriority = priority };
        }

        public static VFXParams Effect(string name, int priority = 4)
        {
            // The asset carries only a name, which Program prints.
            return new VFXParams { VisualEffectAsset = new VisualEffectAsset { name = name }, PoolPriority = priority };
        }

        /// <summary>A new object, inactive at the root or under its parent, so its fields can be set before it wakes.</summary>
        public static GameObject Object(string name, Vector3 localPosition = default, Transform parent = null)
        {
            var go = new GameObject(name);
            // Only roots are switched off. A child keeps activeSelf true and wakes with its root.
            // Every caller here places children under roots that are not yet active.
            if (parent == null) go.SetActive(false);
            else go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            // On an inactive object, Awake waits, so the fields set below are in place before it
            // runs.
            var component = go.AddComponent<T>();
            Set(component, fields);
            return component;
        }

        public static void Set(object target, params (string field, object value)[] fields)
        {
            // Fields are written in order, so a repeated name keeps its last value.
            foreach (var (field, value) in fields) Engine.Set(target, field, value);
        }

        public static void Activate(params GameObject[] roots)
        {
            // Roots are woken one by one in the order given.
            foreach (var root in roots) root.SetActive(true);
        }
        #endregion Building
    }
}
