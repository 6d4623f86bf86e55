using System.Linq;
using Nordetor.Example;
using Nordetor.Management;
using Nordetor.Management.Interfaces;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Nordetor.Tests
{
    public class GameplayTests : World
    {
        /// <summary>
        /// Forward input (0,1) must come out as the diagonal (0.7071, 0, 0.7071), a 45° turn about
        /// Y, for velocity, facing and path after 2 s. A hand-set vertical velocity of -3 must
        /// survive one frame both while moving and after stopping, so movement only touches the
        /// horizontal part.
        /// </summary>
        [Fact]
        public void Walk_MoveInputTurnedByForwardsAngleDrivesVelocityAndFacing_ThenDecays_AndDeathDestroysThePlayer()
        {
            var start = Main.Player.transform.position;
            Main.Move.SetDeviceValue(new Vector2(0f, 1f));
            Engine.Run(2f);
            var velocity = Main.PlayerBody.linearVelocity;
            var diagonal = new Vector3(0.7071f, 0f, 0.7071f);
            Near(diagonal, velocity.normalized);
            Assert.InRange(velocity.magnitude, 2.5f, 3f);
            Near(diagonal, Main.Player.transform.forward, 0.05f);
            Near(diagonal, (Main.Player.transform.position - start).normalized);
            Main.PlayerBody.linearVelocity = velocity + Vector3.down * 3f;
            Engine.Step(Frame);
            Near(-3f, Main.PlayerBody.linearVelocity.y);
            Main.PlayerBody.linearVelocity = velocity;

            Main.Move.SetDeviceValue(Vector2.zero);
            Engine.Run(1f);
            // Within 1 s of releasing input the speed must drop below a fifth, while facing stays
            // put.
            Assert.True(Main.PlayerBody.linearVelocity.magnitude < velocity.magnitude * 0.2f);
            Near(diagonal, Main.Player.transform.forward, 0.05f);
            Main.PlayerBody.linearVelocity = Vector3.down * 3f;
            Engine.Step(Frame);
            Near(-3f, Main.PlayerBody.linearVelocity.y);

            Main.PlayerManager.PlayerDeath();
            Engine.Step(Frame);
            Assert.True(Main.Player == null);
        }

        /// <summary>
        /// After death, by 2.1 s the camera sits at DeathPose with orthographic size 3. At 5.9 s
        /// there is no load and exposure is 0; by 7.2 s exposure is -10 and Main is active after
        /// exactly one scene change.
        /// </summary>
        [Fact]
        public void DeathCamera_FollowsThePlayer_GlidesHoldsFadesAndReloadsMain()
        {
            Main.Player.transform.position = new Vector3(3f, 1f, 2f);
            Engine.Step(Frame);
            Near(Main.Player.transform.position, Main.CameraRig.transform.position);

            int loads = 0;
            // Counts every active-scene change from here on, so a double reload would show as 2.
            SceneManager.activeSceneChanged += (a, b) => loads++;
            Main.PlayerManager.PlayerDeath();
            Engine.Run(2.1f);
            Near(Main.DeathPose.position, Main.Camera.transform.position);
            Near(3f, Main.Camera.orthographicSize);

            Engine.Run(3.8f);
            Assert.Equal(0, loads);
            Near(0f, Load.Exposure.postExposure.value);

            Engine.Run(1.3f);
            Near(-10f, Load.Exposure.postExposure.value);
            Assert.Equal(1, loads);
            Assert.Equal("Main", SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Wood gives one resource, plays Chop and shows Leaves, then refuses a second activation.
        /// Within 0.5 s it is pushed over 1 unit further away, and it must still exist at 4.9 s but
        /// be gone by 5.1 s. Metal then raises the count to 2, so carried resources add up.
        /// </summary>
        [Fact]
        public void PickUp_NodesSnapToGround_GiveTheirRescourceOnce_WoodIsPushedAwayAndRemoved()
        {
            Near(0f, Main.Wood.transform.position.y);
            Near(0f, Main.Metal.transform.position.y);

            Assert.True(Main.Wood.GetCanActivate(out var type));
            Assert.Equal(InteractType.Pickup, type);
            Main.Wood.Activate();
            Assert.True(Playing("Chop") && Showing("Leaves"));
            Assert.Equal(1, Main.PlayerManager.CurrentRescourceCount);
            Assert.False(Main.Wood.GetCanActivate(out _));
            Main.Wood.Activate();
            Assert.Equal(1, Main.PlayerManager.CurrentRescourceCount);

            float distance = Vector3.Distance(Main.Wood.transform.position, Main.Player.transform.position);
            Engine.Run(0.5f);
            Assert.True(Vector3.Distance(Main.Wood.transform.position, Main.Player.transform.position) > distance + 1f);
            Engine.Run(4.4f);
            Assert.False(Main.Wood == null);
            Engine.Run(0.2f);
            Assert.True(Main.Wood == null);

            Main.Metal.Activate();
            Engine.Step(Frame);
            Assert.True(Main.Metal == null);
            Assert.Equal(2, Main.PlayerManager.CurrentRescourceCount);
        }

        /// <summary>
        /// A node placed 3 units up must not be moved down to the ground.
        /// </summary>
        [Fact]
        public void NodeFarAboveTheGround_KeepsItsPlace()
        {
            var node = Scenes.Object("High Metal", new Vector3(0f, 3f, 0f));
            node.AddComponent<MetalRescourceNodeComponent>();
            node.SetActive(true);
            Engine.Step(Frame);
            Near(3f, node.transform.position.y);
        }

        /// <summary>
        /// With empty hands the deposit is refused and reports InteractType.Default. Depositing one
        /// metal empties the hands and leaves the generator one pylon.
        /// </summary>
        [Fact]
        public void Deposit_OfferedOnlyWhileCarrying_HandsTheLoadToTheGenerator()
        {
            Assert.False(Main.Deposit.GetCanActivate(out var type));
            Assert.Equal(InteractType.Default, type);

            Main.Metal.Activate();
            Assert.True(Main.Deposit.GetCanActivate(out _));
            Main.Deposit.Activate();
            Assert.Equal(0, Main.PlayerManager.CurrentRescourceCount);
            Assert.Equal(1, Main.Generator.PylonsLeft);
            Assert.False(Main.Deposit.GetCanActivate(out _));
        }

        /// <summary>
        /// Hands the player a resource and takes it straight back through TryGetRescource; the
        /// callers' assertions show the generator receiving it.
        /// </summary>
        private void Deliver(RescourceType type)
        {
            Main.PlayerManager.PickUpRescource(new RescourceDefinition { RescourceType = type });
            Main.PlayerManager.TryGetRescource();
        }

        /// <summary>
        /// Fuel goes from 3 to 2.5 in 4 s. With f = 2.5/3 ≈ 0.833, speedOverride must be 1 - f ≈
        /// 0.167, spawnRate 2 + 28f ≈ 25.3 and minLifetime 0.1 + 0.9f = 0.85. One delivery adds 1,
        /// giving 3.5.
        /// </summary>
        [Fact]
        public void GeneratorFuel_DrainsAddsAndDrivesZoneSpeedAndSmoke()
        {
            Near(3f, Fuel);
            Engine.Run(4f);
            Near(2.5f, Fuel);
            Near(1f - 2.5f / 3f, Engine.Get<float>(Main.Zone, "speedOverride"));
            Near(2f + 28f * (2.5f / 3f), Main.Smoke.GetFloat("spawnRate"), 0.05f);
            Near(0.1f + 0.9f * (2.5f / 3f), Main.Smoke.GetFloat("minLifetime"));

            Deliver(RescourceType.Feul);
            Near(3.5f, Fuel);
            Assert.True(Playing("Placed Wood") && Playing("Fired"));
        }

        /// <summary>
        /// A delivery at 3 gives 4, still over 3.9 after a frame. The fraction is held at 1, so
        /// speedOverride is exactly 0 and spawnRate is 2 + 28 = 30.
        /// </summary>
        [Fact]
        public void FuelAboveTheMaximum_HoldsTheZoneAndFullSmoke()
        {
            Deliver(RescourceType.Feul);
            Engine.Step(Frame);
            Assert.True(Fuel > 3.9f);
            Assert.Equal(0f, Engine.Get<float>(Main.Zone, "speedOverride"));
            Near(30f, Main.Smoke.GetFloat("spawnRate"));
        }

        /// <summary>
        /// An empty holder is refused but reports Pickup. After two deliveries the first pylon sits
        /// at local height 0.5. Once one is handed over, the first is still child 0, now at height
        /// 0, so the newest was taken. Activating an empty holder changes nothing.
        /// </summary>
        [Fact]
        public void GeneratorPylons_StackOnDelivery_HolderHandsTheNewestToThePlayer()
        {
            Assert.False(Main.PylonHolder.GetCanActivate(out var type));
            Assert.Equal(InteractType.Pickup, type);

            Deliver(RescourceType.Construction);
            var first = Main.PylonHolder.transform.GetChild(0);
            Deliver(RescourceType.Construction);
            Assert.True(Playing("Placed Metal"));
            Assert.Equal(2, Main.Generator.PylonsLeft);
            Near(0.5f, first.localPosition.y);

            Assert.True(Main.PylonHolder.GetCanActivate(out _));
            Main.PylonHolder.Activate();
            Engine.Step(Frame);
            Assert.Equal(1, Main.Generator.PylonsLeft);
            Assert.Equal(1, Main.PlayerManager.CurrentPylonCount);
            Assert.Same(first, Main.PylonHolder.transform.GetChild(0));
            Near(0f, first.localPosition.y);

            Main.PylonHolder.Activate();
            Assert.False(Main.PylonHolder.GetCanActivate(out _));
            Main.PylonHolder.Activate();
            Assert.Equal(2, Main.PlayerManager.CurrentPylonCount);
        }

        /// <summary>
        /// Activating the pylon frees every tracker, removes the pylon by the next frame and gives
        /// the player one.
        /// </summary>
        [Fact]
        public void PlacedPylon_TrackedOnStart_ActivateReleasesItAndGivesThePlayerOne()
        {
            Assert.True(Main.Trackers[0].IsFollowActive);
            Near(Main.Pylon.transform.position, Main.Trackers[0].transform.position);
            Assert.True(Main.PylonInteractor.GetCanActivate(out var type));
            Assert.Equal(InteractType.Power, type);

            Main.PylonInteractor.Activate();
            Engine.Step(Frame);
            Assert.Equal(0, Main.Trackers.Count(t => t.IsFollowActive));
            Assert.True(Main.Pylon == null);
            Assert.Equal(1, Main.PlayerManager.CurrentPylonCount);
        }

        /// <summary>
        /// Next frame must publish a 10-entry _ObjectPosition array with the pylon in slot 0, along
        /// with the zone's x scale, fixed _Radius 2 and _Influence 0.5.
        /// </summary>
        [Fact]
        public void ShaderGlobals_PublishedEveryFrame()
        {
            var maps = Engine.Get<System.Array>(Main.Sdf, "gradientMaps").Cast<object>().Select(g => Engine.Get<Texture2D>(g, "texture"));
            Assert.Contains(Main.Sdf.currentGradientMap, maps);

            Main.Pylon.transform.position = new Vector3(1f, 2f, 3f);
            Engine.Step(Frame);
            var positions = Shader.GetGlobalVectorArray("_ObjectPosition");
            Assert.Equal(10, positions.Length);
            Near(new Vector3(1f, 2f, 3f), new Vector3(positions[0].x, positions[0].y, positions[0].z));
            Near(Main.Zone.transform.localScale.x, Shader.GetGlobalFloat("_MainObjectRadius"));
            Assert.Equal(2f, Shader.GetGlobalFloat("_Radius"));
            Assert.Equal(0.5f, Shader.GetGlobalFloat("_Influence"));
            Assert.Same(Main.Sdf.currentGradientMap, Shader.GetGlobalTexture("_GradientTex"));
            Assert.Equal(Main.Sdf.currentColor, Shader.GetGlobalColor("_AccentColour"));
        }

        /// <summary>
        /// The pylon holds slot 0 and the new target takes slot 1. Freeing the pylon parks tracker
        /// 0 at local (0, -50, 0). Ten more requests find nine free slots, so exactly one logs an
        /// error.
        /// </summary>
        [Fact]
        public void Trackers_TakenAndFreed_AnEleventhLogsAnError()
        {
            int errors = 0;
            Application.logMessageReceived += (message, trace, type) => errors += type == LogType.Error ? 1 : 0;
            var other = Scenes.Object("Other").transform;
            Main.Sdf.AddNewSDFTracker(other);
            Assert.True(Main.Trackers[1].IsFollowActive);

            Main.Sdf.RemoveSDFTracker(Main.Pylon.transform);
            Engine.Step(Frame);
            Assert.False(Main.Trackers[0].IsFollowActive);
            Near(new Vector3(0f, -50f, 0f), Main.Trackers[0].transform.localPosition);
            Assert.True(Main.Trackers[1].IsFollowActive);

            for (int i = 0; i < 10; i++) Main.Sdf.AddNewSDFTracker(other);
            Assert.Equal(1, errors);
            Assert.Equal(10, Main.Trackers.Count(t => t.IsFollowActive));
        }

        /// <summary>
        /// Releasing the pylon must not shift the tracker that follows the other target.
        /// </summary>
        [Fact]
        public void ReleasingOnePylon_LeavesTheOtherFollowersInPlace()
        {
            var other = Scenes.Object("Other", new Vector3(4f, 0f, 4f)).transform;
            Main.Sdf.AddNewSDFTracker(other);
            Engine.Step(Frame);
            Main.Sdf.RemoveSDFTracker(Main.Pylon.transform);
            Near(other.position, Main.Trackers[1].transform.position);
        }

        /// <summary>
        /// With fuel forced to 0, after 15 s the zone's x scale is near 15 and CurrentZoneScale
        /// near 0.5, with no death yet. By 30.2 s the player is dead, and a later PlayerDeath call
        /// must not raise the death action again.
        /// </summary>
        [Fact]
        public void ShrinkingZone_FollowsItsCurveAtTheSpeedOverride_KillsThePlayerOnce()
        {
            int deaths = 0;
            Main.PlayerManager.PlayerDeathAction += () => deaths++;
            Engine.Set(Main.Generator, "currentFeulAmount", 0f);
            Engine.Run(15f);
            Near(15f, Main.Zone.transform.localScale.x, 0.1f);
            Near(0.5f, Main.PlayerManager.CurrentZoneScale, 0.01f);
            Near(Main.Zone.transform.localScale.x, Shader.GetGlobalFloat("_MainObjectRadius"));
            Assert.Equal(0, deaths);

            Engine.Run(15.2f);
            Assert.True(Main.PlayerManager.IsPlayerDead);
            Engine.Run(1f);
            Main.PlayerManager.PlayerDeath();
            Assert.Equal(1, deaths);
        }

        /// <summary>
        /// Over 150 frames of walking, a landing is a leg that was moving before a step and stopped
        /// after it. Every swap of CurrentActiveSet requires each outgoing leg to have hasMoved.
        /// After standing still for 3 s, every tip must rest within 0.02 of height 0.
        /// </summary>
        [Fact]
        public void Legs_StepToTheGround_PlayLandings_AndSwapSetsOnlyWhenTheActiveSetHasStepped()
        {
            Assert.Same(Main.Set1, Engine.Get<LegController[]>(Main.LegSupervisor, "CurrentActiveSet"));
            var legs = Main.Set1.Concat(Main.Set2).ToArray();
            int swaps = 0, landings = 0;
            Main.Move.SetDeviceValue(new Vector2(0f, 1f));
            for (int i = 0; i < 150; i++)
            {
                var active = Engine.Get<LegController[]>(Main.LegSupervisor, "CurrentActiveSet");
                var moving = legs.Select(l => l.isLegMoving).ToArray();
                Engine.Step(Frame);
                landings += legs.Where((l, j) => moving[j] && !l.isLegMoving).Count();
                if (Engine.Get<LegController[]>(Main.LegSupervisor, "CurrentActiveSet") != active)
                {
                    swaps++;
                    Assert.All(active, l => Assert.True(l.hasMoved));
                }
            }
            Assert.True(landings >= 4 && swaps >= 2, $"{landings} landings, {swaps} swaps");
            Assert.True(Playing("Step") && Showing("Step Dust"));

            Main.Move.SetDeviceValue(Vector2.zero);
            Engine.Run(3f);
            foreach (var leg in legs) Near(0f, Engine.Get<Transform>(leg, "_Tip").position.y, 0.02f);
        }

        /// <summary>
        /// Starts over from Engine.Reset with only the splash. By 1 s the alpha is 1 and the scale
        /// is about 1.25, with no load yet; Load becomes active before 2.04 s.
        /// </summary>
        [Fact]
        public void SplashScreen_AnimatesAlphaAndScale_ThenLoadsItsScene()
        {
            Engine.Reset();
            var splash = Scenes.BuildSplash();
            Engine.Run(1f);
            Near(1f, splash.Canvas.alpha);
            Near(1.25f, splash.Rect.localScale.x, 0.02f);
            Assert.NotEqual("Load", SceneManager.GetActiveScene().name);
            Engine.Run(1.04f);
            Assert.Equal("Load", SceneManager.GetActiveScene().name);
        }
    }
}
