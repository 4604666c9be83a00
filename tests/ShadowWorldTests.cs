/*
 * Builds small shadow-world scenes in code inside PlayScene.Attic callbacks, from local builders
 * for nodes, FSM holders, the girl, wall paths, book gates and switch volumes. Each test then
 * drives her with an "Interact" press and the ShadowGate animation-event call, a frame-by-frame
 * walk, or an event sent through the TEventManager singleton. It checks her shadow state, move
 * mode, position, which FSM states were entered, and the log captured by TestScenes.Log. The
 * builders return the objects they make, so each test can keep references and assert on them after
 * the scene is running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;
using Assets.Scripts.Game.Common.PlayMaker;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The shadow world: shadow gates, switch triggers, the shadow wall and the girl's answers to global events.
    [Collection("Engine")]
    public class ShadowWorldTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so TestScenes.Fresh runs before every test
        /// and no test sees another test's scene.
        /// </summary>
        public ShadowWorldTests()
        {
            TestScenes.Fresh();
        }

        // A trigger zone as the Book/Passageway subclasses are: it only reports the player entering and leaving its box.
        class ZoneProbe : TriggerController
        {
            /// <summary>
            /// Calls are recorded in order. One test only checks that the first entry is "enter"
            /// and every later entry is "exit", so several exits are allowed.
            /// </summary>
            public List<string> calls = new List<string>();
            protected override void OnEnterTrigger() { calls.Add("enter"); }
            protected override void OnExitTrigger() { calls.Add("exit"); }
        }

        /// <summary>
        /// Reads the girl's "moveMode" field through PlayScene.Field, so tests can assert on her
        /// movement mode without a public accessor.
        /// </summary>
        static MoveMode Mode(PlayerMoveController girl) { return PlayScene.Field<MoveMode>(girl, "moveMode"); }

        /// <summary>
        /// With a parent, SetParent(parent, false) followed by localPosition makes pos relative to
        /// the parent. For example, Path's node "A" at (-5,0,0) under a root at (0,0,2) ends up at
        /// (-5,0,2). With no parent, pos is a world position.
        /// </summary>
        static Transform Node(string name, Transform parent, Vector3 pos)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent, false);
            go.transform.localPosition = pos;
            // Only the transform is returned; callers reach the GameObject through .gameObject.
            return go.transform;
        }

        /// <summary>
        /// The GameObject is named name + "Fsm", while FsmName is the bare name. Switch copies
        /// FsmName into the gate's fsmName, and tests read EnteredStates from this component.
        /// </summary>
        static PlayMakerFSM Fsm(string name)
        {
            PlayMakerFSM fsm = new GameObject(name + "Fsm").AddComponent<PlayMakerFSM>();
            fsm.FsmName = name;
            return fsm;
        }

        // The girl of the Attic builders, with the shadow caster, transfer effects and fade material; the test walks her.
        static T Girl<T>(Vector3 pos) where T : PlayerMoveController
        {
            T girl = PlayScene.Girl<T>(pos);
            Animator animator = girl.GetComponent<Animator>();
            // The animator gets an "Idle" state and a "shadow gate" state, which matches the clip
            // whose animation event the tests imitate by calling girl.ShadowGate() directly.
            PlayScene.Set(animator, "m_States", new[] { PlayScene.State("Idle"), PlayScene.State("shadow gate", false, "Idle") });
            PlayScene.Set(animator, "m_RootMotionParameter", "");
            girl.gameObject.AddComponent<ShadowCasterObject>();
            // alphaBlendMat and fadeStart are given values here; nothing else in this code sets
            // them.
            girl.alphaBlendMat = new Material { name = "AlphaBlend" };
            girl.fadeStart = 1f;
            // Each of the four reality/shadow fade effects is its own node with a particle child,
            // all under one TransferEffects object. The gate test checks where shadowFadeIn ends
            // up after she enters the shadow.
            TransferEffectController effects = new GameObject("TransferEffects").AddComponent<TransferEffectController>();
            effects.realityFadeIn = Effect("RealityFadeIn", effects.transform);
            effects.realityFadeOut = Effect("RealityFadeOut", effects.transform);
            effects.shadowFadeIn = Effect("ShadowFadeIn", effects.transform);
            effects.shadowFadeOut = Effect("ShadowFadeOut", effects.transform);
            girl.effectController = effects;
            return girl;
        }

        /// <summary>
        /// Returns the named node, not its "Particles" child that carries the ParticleSystem.
        /// </summary>
        static GameObject Effect(string name, Transform parent)
        {
            Transform node = Node(name, parent, Vector3.zero);
            Node("Particles", node, Vector3.zero).gameObject.AddComponent<ParticleSystem>();
            return node.gameObject;
        }

        // A shadow path along x on the wall plane z = wallZ (the wall faces +z, the light shines along +z).
        static ShadowPathWayPoints Path(string name, float wallZ)
        {
            // The root sits at z = wallZ and serves as both the waypoint parent and the shadow
            // wall. Its two waypoints land at (-5,0,wallZ) and (5,0,wallZ) in world space.
            Transform root = Node(name, null, new Vector3(0f, 0f, wallZ));
            ShadowPathWayPoints path = root.gameObject.AddComponent<ShadowPathWayPoints>();
            path.wayPoints = new[] { Node("A", root, new Vector3(-5f, 0f, 0f)), Node("B", root, new Vector3(5f, 0f, 0f)) };
            path.shadowWall = root;
            return path;
        }

        // A book gate: projector with an orthographic light camera, one effect manager per side (book animator, ten effects).
        static T Gate<T>(string name, Vector3 pos, ShadowPathWayPoints path, PlayMakerFSM fsm) where T : ShadowTransGate
        {
            Transform root = Node(name, null, pos);
            // Components added to an inactive GameObject do not get Awake or OnEnable until it is
            // activated. The gate therefore first starts up only after all its fields have been
            // filled in at the end of this method.
            root.gameObject.SetActive(false);
            Camera lightCamera = Node("LightCamera", root, Vector3.zero).gameObject.AddComponent<Camera>();
            lightCamera.orthographic = true;
            TShadowProjector projector = lightCamera.gameObject.AddComponent<TShadowProjector>();
            projector.lightCamera = lightCamera;
            foreach (bool shadowSide in new[] { false, true })
            {
                // Tests find the sides by these names: a gate called "Gate" gives "GateBook" and
                // "GateShadowBook".
                Transform side = Node(shadowSide ? name + "ShadowBook" : name + "Book", root, Vector3.zero);
                ShadowGateEffectManager effects = side.gameObject.AddComponent<ShadowGateEffectManager>();
                effects.forShadowSide = shadowSide;
                effects.bookAnimtor = side.gameObject.AddComponent<Animator>();
                // The loop length comes from the array the effect manager already holds. Each
                // slot's node is named after the EffectType value with the same index and gets a
                // 0.4 s ParticleController.
                for (int i = 0; i < effects.transEffects.Length; i++)
                {
                    Transform node = Node(((ShadowGateEffectManager.EffectType)i).ToString(), side, Vector3.zero);
                    Transform ps = Node("Particles", node, Vector3.zero);
                    ps.gameObject.AddComponent<ParticleSystem>();
                    ps.gameObject.AddComponent<ParticleSystemRenderer>().material = new Material();
                    effects.transEffects[i] = node.gameObject.AddComponent<ParticleController>();
                    effects.transEffects[i].durationTime = 0.4f;
                }
            }
            T gate = root.gameObject.AddComponent<T>();
            // A null path or FSM leaves the field null. Gate B in the retarget test is built this
            // way and has no FSM of its own.
            gate.shadowPath = path != null ? path.gameObject : null;
            gate.shadowProjector = projector;
            // Unlike Switch, this builder sets only playMakerObj and leaves fsmName unset.
            gate.playMakerObj = fsm != null ? fsm.gameObject : null;
            gate.startTransState = "Start";
            gate.endTransState = "End";
            root.gameObject.SetActive(true);
            return gate;
        }

        // A switch trigger volume (tag "ShadowSwitchTrigger") of size 1 around pos.
        static T Switch<T>(string name, Vector3 pos, ShadowPathWayPoints path, PlayMakerFSM fsm) where T : BaseTransferGate
        {
            Transform root = Node(name, null, pos);
            root.gameObject.SetActive(false);
            // The trigger BoxCollider keeps its default size of 1, so a switch at x = 2 spans x
            // 1.5 to 2.5. The walk targets in the tests are measured from these faces.
            root.gameObject.tag = "ShadowSwitchTrigger";
            root.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            T gate = root.gameObject.AddComponent<T>();
            gate.shadowPath = path != null ? path.gameObject : null;
            if (fsm != null)
            {
                gate.playMakerObj = fsm.gameObject;
                gate.fsmName = fsm.FsmName;
            }
            gate.startTransState = "Start";
            gate.endTransState = "End";
            root.gameObject.SetActive(true);
            return gate;
        }

        // Moves her a step each frame towards `to`, as the walk animation's root motion would, then lets the game run.
        static void Walk(PlayerMoveController girl, Vector3 to, float then)
        {
            // Each loop pass moves her at most 0.05 and steps one frame, so walking from 0 to 1.7
            // takes 34 frames. The loop stops once she is within 0.01 of the target, and the
            // remaining time then runs in one go.
            while ((girl.transform.position - to).magnitude > 0.01f)
            {
                girl.transform.position = Vector3.MoveTowards(girl.transform.position, to, 0.05f);
                Host.Step();
            }
            Host.Run(then);
        }

        static void AssertNear(Vector3 expected, Vector3 actual)
        {
            // The 0.02 tolerance is on the length of the difference, not per axis. The message
            // prints both vectors.
            Assert.True((expected - actual).magnitude < 0.02f, "expected " + expected + " but was " + actual);
        }

        static void Send(TGameObjEvent ev)
        {
            // Several tests assert right after Send without stepping a frame, so they expect
            // listeners to react within SendEvent.
            TMonoSingleton<TEventManager>.instance.SendEvent(ev);
        }

        // The gate scene: gate "Gate" (its FSM, a path on the wall z = 2) at the origin, the girl beside it, gamepad input.
        static (PlayerMoveCommonController, NormalShadowTransGate, PlayMakerFSM) GateScene(bool initEnabled)
        {
            // These locals are filled inside the Attic callback, which builds the scene, and are
            // returned only after Attic has run it.
            PlayerMoveCommonController girl = null;
            NormalShadowTransGate gate = null;
            PlayMakerFSM fsm = null;
            PlayScene.Attic(() =>
            {
                fsm = Fsm("Gate");
                gate = Gate<NormalShadowTransGate>("Gate", Vector3.zero, Path("Path", 2f), fsm);
                gate.initEnabled = initEnabled;
                girl = Girl<PlayerMoveCommonController>(new Vector3(0.2f, 0f, 0f));
            }, TInputManager.InputType.Joystick);
            return (girl, gate, fsm);
        }

        [Fact]
        public void ShadowGateTakesHerIntoTheShadowAndBackOut()
        {
            var (girl, gate, fsm) = GateScene(true);
            ShadowCasterObject caster = girl.GetComponent<ShadowCasterObject>();
            Animator[] books = { gate.transform.Find("GateBook").GetComponent<Animator>(), gate.transform.Find("GateShadowBook").GetComponent<Animator>() };

            // Everything logged while this block runs is captured, so the [SetTransGateState],
            // Wwise and [Error] checks below cover only the trip into the shadow.
            string toShadow = TestScenes.Log(() =>
            {
                Host.Run(2f);
                PlayScene.Press("Interact");
                girl.ShadowGate(); // the animation event of her "shadow gate" clip
                Host.Run(3f);
            });

            Assert.True(girl.CheckShadowState());
            Assert.Equal(new[] { "Start", "End" }, fsm.EnteredStates);
            Assert.True(gate.shadowProjector.enableShadowProjector);
            Assert.Same(caster, gate.shadowProjector.bindShadowCasterObj);
            // seperatorLine is 0 while she is in the shadow and goes back to 1 when she leaves it.
            Assert.Equal(0f, caster.seperatorLine);
            Assert.Equal(MoveMode.ShadowMode, Mode(girl));
            AssertNear(Vector3.right, girl.transform.forward);
            // The fade-in effect keeps her x of 0.2 and sits at z 1.9, 0.1 in front of the path
            // wall at z = 2.
            AssertNear(new Vector3(0.2f, 0f, 1.9f), girl.effectController.shadowFadeIn.transform.position);
            // While she is in the shadow, the main camera's culling mask has no bit for the "girl"
            // layer.
            Assert.Equal(0, Camera.main.cullingMask & (1 << LayerMask.NameToLayer("girl")));
            Assert.Contains("[SetTransGateState]name: Gate; state: Activate", toShadow);
            Assert.Contains("[Wwise] PostEvent Play_SFX_Book_Open_Mono on GateBook", toShadow);
            Assert.Contains("[Wwise] PostEvent Play_SFX_Book_Opening_LP_Mono on GateBook", toShadow);
            Assert.True(books[0].GetBool("OpenBook") && books[1].GetBool("OpenBook"));
            Assert.DoesNotContain("[Error]", toShadow);

            string fromShadow = TestScenes.Log(() =>
            {
                PlayScene.Press("Interact");
                girl.ShadowGate();
                Host.Run(3f);
            });

            Assert.False(girl.CheckShadowState());
            // EnteredStates accumulates, so the trip out adds a second Start/End pair rather than
            // replacing the first.
            Assert.Equal(new[] { "Start", "End", "Start", "End" }, fsm.EnteredStates);
            Assert.False(gate.shadowProjector.enableShadowProjector);
            Assert.Null(gate.shadowProjector.bindShadowCasterObj);
            Assert.Equal(1f, caster.seperatorLine);
            Assert.Equal(MoveMode.NormalMode, Mode(girl));
            Assert.NotEqual(0, Camera.main.cullingMask & (1 << LayerMask.NameToLayer("girl")));
            Assert.DoesNotContain("[Error]", fromShadow);
        }

        [Fact]
        public void RetargetedTeleportGateCarriesHerOntoTheNewPairsWall()
        {
            PlayerMoveCommonController girl = null;
            TeleportShadowTransGate a = null, b = null, c = null;
            ShadowPathWayPoints newPath = null;
            PlayMakerFSM fsmA = null, fsmC = null;
            PlayScene.Attic(() =>
            {
                fsmA = Fsm("A");
                fsmC = Fsm("C");
                newPath = Path("NewPath", 4f);
                a = Gate<TeleportShadowTransGate>("A", Vector3.zero, Path("OldPath", 2f), fsmA);
                b = Gate<TeleportShadowTransGate>("B", new Vector3(3f, 0f, 2f), null, null);
                c = Gate<TeleportShadowTransGate>("C", new Vector3(-3f, 0f, 4f), null, fsmC);
                a.toShadow = true;
                a.teleportObj = b;
                girl = Girl<PlayerMoveCommonController>(new Vector3(0.2f, 0f, 0f));
            }, TInputManager.InputType.Joystick);
            // Retargets gate A from B to C and moves A's path to the z = 4 wall before she uses
            // the gate. Both actions run against A's FSM and must report Finished.
            TSetTeleportTransObj bind = new TSetTeleportTransObj { Fsm = fsmA.Fsm, teleportTransGate = a.gameObject, bindTeleportObj = c.gameObject };
            TSetShadowPathForTransGate setPath = new TSetShadowPathForTransGate { Fsm = fsmA.Fsm, shadowTransGate = a.gameObject, shadowPath = newPath.gameObject };
            bind.OnEnter();
            setPath.OnEnter();
            Assert.True(bind.Finished && setPath.Finished);

            string log = TestScenes.Log(() =>
            {
                Host.Run(1f);
                PlayScene.Press("Interact");
                girl.ShadowGate();
                Host.Run(3f);
            });

            Assert.True(girl.CheckShadowState());
            // She keeps her x of 0.2 and lands on the new path's wall at z = 4, not at gate C's
            // position (-3,0,4).
            AssertNear(new Vector3(0.2f, 0f, 4f), girl.transform.position);
            Assert.Same(newPath.gameObject, PlayScene.Field<GameObject>(girl, "shadowPath"));
            // The transfer is split across two FSMs: the sending gate A enters only "Start", and
            // the bound gate C enters only "End". B, the original pair, has no FSM.
            Assert.Equal(new[] { "Start" }, fsmA.EnteredStates);
            Assert.Equal(new[] { "End" }, fsmC.EnteredStates);
            Assert.False(a.transferable);
            Assert.True(c.transferable);
            Assert.True(girl.GetComponent<Collider>().enabled);
            Assert.DoesNotContain("[Error]", log);
        }

        [Fact]
        public void RetargetActionsFinishWithAnEmptyGateVariable()
        {
            // No Fsm is assigned and every FsmGameObject holds nothing, yet both actions are still
            // expected to finish.
            TSetTeleportTransObj bind = new TSetTeleportTransObj { teleportTransGate = new HutongGames.PlayMaker.FsmGameObject(), bindTeleportObj = new HutongGames.PlayMaker.FsmGameObject() };
            TSetShadowPathForTransGate setPath = new TSetShadowPathForTransGate { shadowTransGate = new HutongGames.PlayMaker.FsmGameObject(), shadowPath = new HutongGames.PlayMaker.FsmGameObject() };
            bind.OnEnter();
            setPath.OnEnter();
            Assert.True(bind.Finished);
            Assert.True(setPath.Finished);
        }

        [Fact]
        public void TurnedOffGateIsClosedAndCannotBeUsed()
        {
            // With initEnabled false, pressing Interact next to the gate must not start a
            // transfer. The gate stays in Close, no FSM state is entered and no book-open sound is
            // posted.
            var (girl, gate, fsm) = GateScene(false);

            string log = TestScenes.Log(() =>
            {
                Host.Run(1f);
                PlayScene.Press("Interact");
                Host.Run(3f);
            });

            Assert.False(girl.CheckShadowState());
            Assert.Empty(fsm.EnteredStates);
            Assert.Equal(ShadowGateEffectState.Close, gate.transGateState);
            Assert.DoesNotContain("PostEvent Play_SFX_Book_Open_Mono", log);
        }

        [Fact]
        public void SwitchTriggerTakesHerIntoTheShadowAndBackWithTheSafeZoneWalkOut()
        {
            PlayerMoveCommonController girl = null;
            TransferGate gate = null;
            PlayMakerFSM fsm = null;
            PlayScene.Attic(() =>
            {
                fsm = Fsm("Switch");
                gate = Switch<TransferGate>("Switch", new Vector3(2f, 0f, 0f), Path("Path", 2f), fsm);
                girl = Girl<PlayerMoveCommonController>(Vector3.zero);
            }, TInputManager.InputType.Joystick);
            ShadowCasterObject caster = girl.GetComponent<ShadowCasterObject>();

            // Walking to 1.7 crosses the switch's near face at 1.5. She ends at x 2.9, which is
            // 0.4 past the far face at 2.5.
            Walk(girl, new Vector3(1.7f, 0f, 0f), 3f);

            Assert.True(girl.CheckShadowState());
            Assert.Equal(0f, caster.seperatorLine);
            AssertNear(new Vector3(2.9f, 0f, 0f), girl.transform.position);
            Assert.Equal(MoveMode.ShadowMode, Mode(girl));
            Assert.Equal(new[] { "Start", "End" }, fsm.EnteredStates);

            // Walking back to 2.3 enters the box from the far side. She comes out at x 1.1, which
            // is 0.4 past the near face at 1.5, and a second Start/End pair is recorded.
            Walk(girl, new Vector3(2.3f, 0f, 0f), 3f);

            Assert.False(girl.CheckShadowState());
            Assert.Equal(1f, caster.seperatorLine);
            AssertNear(new Vector3(1.1f, 0f, 0f), girl.transform.position);
            Assert.Equal(MoveMode.NormalMode, Mode(girl));
            Assert.Equal(new[] { "Start", "End", "Start", "End" }, fsm.EnteredStates);
        }

        [Fact]
        public void TeleportSwitchCarriesHerToItsPairAndWalksOutOfIt()
        {
            PlayerMoveCommonController girl = null;
            TransferTeleportGate a = null, b = null;
            PlayMakerFSM fsmA = null, fsmB = null;
            PlayScene.Attic(() =>
            {
                fsmA = Fsm("A");
                fsmB = Fsm("B");
                // A has no path and sends her to the shadow. B owns the path on the z = 3 wall,
                // and its axisType is set to Z, so the walk-out there runs along z.
                a = Switch<TransferTeleportGate>("A", new Vector3(2f, 0f, 0f), null, fsmA);
                b = Switch<TransferTeleportGate>("B", new Vector3(6f, 0f, 3f), Path("Path", 3f), fsmB);
                a.toShadow = true;
                a.teleportObj = b;
                b.teleportObj = a;
                b.axisType = AxisType.AxisZ;
                girl = Girl<PlayerMoveCommonController>(Vector3.zero);
            }, TInputManager.InputType.Joystick);

            Walk(girl, new Vector3(1.7f, 0f, 0f), 3f);

            Assert.True(girl.CheckShadowState());
            // She arrives at (6,0,3.9): B's x, and 0.4 past B's box face at z 3.5 along the Z
            // axis.
            AssertNear(new Vector3(6f, 0f, 3.9f), girl.transform.position);
            Assert.True(b.gameObject.activeSelf);
            Assert.Equal(new[] { "Start" }, fsmA.EnteredStates);
            Assert.Equal(new[] { "End" }, fsmB.EnteredStates);
        }

        [Theory]
        [InlineData(TransferType.TransToShadow, true)]
        [InlineData(TransferType.TransFromShadow, false)]
        public void SingleSwitchWorksOnlyInItsDirection(TransferType type, bool toShadow)
        {
            PlayerMoveCommonController girl = null;
            PlayMakerFSM fsm = null;
            PlayScene.Attic(() =>
            {
                fsm = Fsm("Single");
                // Only transType differs between the two cases. TransFromShadow does nothing while
                // she is still in normal mode, so no FSM state is entered.
                Switch<SingleTransferGate>("Single", new Vector3(2f, 0f, 0f), Path("Path", 2f), fsm).transType = type;
                girl = Girl<PlayerMoveCommonController>(Vector3.zero);
            }, TInputManager.InputType.Joystick);

            Walk(girl, new Vector3(1.7f, 0f, 0f), 2f);

            Assert.Equal(toShadow, girl.CheckShadowState());
            Assert.Equal(toShadow ? MoveMode.ShadowMode : MoveMode.NormalMode, Mode(girl));
            Assert.Equal(toShadow ? new[] { "Start", "End" } : new string[0], fsm.EnteredStates);
        }

        [Fact]
        public void TriggerZoneOpensWhenSheStepsInAndClosesWhenSheLeaves()
        {
            PlayerMoveCommonController girl = null;
            ZoneProbe zone = null;
            PlayScene.Attic(() =>
            {
                // The root's solid 2×2×2 box spans z 2 to 4 around (0,0,3). The tagged sensor
                // child is a larger 3×2×3 trigger spanning z 1.5 to 4.5.
                Transform root = Node("Zone", null, new Vector3(0f, 0f, 3f));
                root.gameObject.SetActive(false);
                root.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
                zone = root.gameObject.AddComponent<ZoneProbe>();
                Transform sensor = Node("Sensor", root, Vector3.zero);
                sensor.gameObject.tag = "TriggerController";
                BoxCollider area = sensor.gameObject.AddComponent<BoxCollider>();
                area.isTrigger = true;
                area.size = new Vector3(3f, 2f, 3f);
                root.gameObject.SetActive(true);
                girl = Girl<PlayerMoveCommonController>(Vector3.zero);
            }, TInputManager.InputType.Joystick);

            // At z 1.6 she is inside the sensor but outside the root's box, and no call is
            // recorded. Entry is judged against the box.
            Walk(girl, new Vector3(0f, 0f, 1.6f), 0.2f);
            Assert.Empty(zone.calls);
            Walk(girl, new Vector3(0f, 0f, 3f), 0.2f);
            Assert.Equal(new[] { "enter" }, zone.calls);
            // Walking back to the origin may record more than one "exit", so the checks below
            // accept any number of exits after the single enter.
            Walk(girl, Vector3.zero, 0.2f);

            Assert.Equal("enter", zone.calls[0]);
            Assert.NotEmpty(zone.calls.GetRange(1, zone.calls.Count - 1));
            Assert.All(zone.calls.GetRange(1, zone.calls.Count - 1), c => Assert.Equal("exit", c));

            // Turned 45 degrees, the box's bounds reach a corner point that lies outside the box itself.
            zone.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
            Walk(girl, new Vector3(2f, 0f, 2f), 0.2f);
            int seen = zone.calls.Count;
            // (1,0,4) is offset (1,0,1) from the box centre. That lies inside the rotated box's
            // axis-aligned bounds, which reach about 1.41 on x and z, but is about 1.41 along one
            // local axis against a half-size of 1. So no new call may appear.
            Walk(girl, new Vector3(1f, 0f, 4f), 0.2f);
            Assert.Equal(seen, zone.calls.Count);
        }

        [Fact]
        public void ShadowWallClickBecomesAWalkToTheProjectedPathPoint()
        {
            PlayerMoveMouseController girl = null;
            GameObject wall = null;
            PlayScene.Attic(() =>
            {
                ShadowPathWayPoints path = Path("Path", 2f);
                NormalShadowTransGate gate = Gate<NormalShadowTransGate>("Gate", Vector3.zero, path, null);
                wall = Node("Wall", null, new Vector3(0f, 1f, 2f)).gameObject;
                // The wall's collider is 10×3×0.1 around (0,1,2), so its front face is at z 1.95,
                // where the click below lands. The pair's line runs at z 1.5 from x -4 to 4.
                wall.AddComponent<BoxCollider>().size = new Vector3(10f, 3f, 0.1f);
                wall.AddComponent<ShadowWallClickBoard>().transformPairs = new[]
                {
                    new TransformPair { startPoint = Node("Start", null, new Vector3(-4f, 0f, 1.5f)), endPoint = Node("End", null, new Vector3(4f, 0f, 1.5f)) }
                };
                girl = Girl<PlayerMoveMouseController>(new Vector3(-1f, 0f, 2f));
                girl.bindShadowTransGate = gate;
            }, TInputManager.InputType.Mouse);
            girl.playerShadowState = true; // in the shadow at her bound gate, as a checkpoint restores her

            // The world point is converted to screen coordinates so the click goes through the
            // mouse path. She ends at the clicked x of 1, on the path wall at z 2, and stays in
            // shadow mode.
            PlayScene.Click(Camera.main.WorldToScreenPoint(new Vector3(1f, 1.2f, 1.95f)));
            Host.Run(1.5f);

            Assert.Equal(MoveMode.ShadowMode, Mode(girl));
            AssertNear(new Vector3(1f, 0f, 2f), girl.transform.position);
        }

        [Theory]
        [InlineData(1f, false, true)]
        [InlineData(1f, true, true)]
        [InlineData(5f, false, false)]
        [InlineData(-5f, true, false)]
        public void WallClickIsPassedOnOnlyInsideAPairAndAsItsProjection(float x, bool reversed, bool passed)
        {
            GameObject wall = null;
            PlayScene.Attic(() =>
            {
                wall = Node("Wall", null, Vector3.zero).gameObject;
                // The pair's line runs along x at z = -1, from -4 to 4. With reversed, start and
                // end are swapped to show that the order of the points does not matter.
                Transform left = Node("Left", null, new Vector3(-4f, 0f, -1f)), right = Node("Right", null, new Vector3(4f, 0f, -1f));
                wall.AddComponent<ShadowWallClickBoard>().transformPairs = new[]
                {
                    new TransformPair { startPoint = reversed ? right : left, endPoint = reversed ? left : right }
                };
            }, TInputManager.InputType.Mouse);
            List<Vector3> clicks = new List<Vector3>();
            TMonoSingleton<TEventManager>.instance.RegisterEventListener(TGameObjEventType.EventType_GroundClick, e => clicks.Add((e as GroundClickEvent).sourcePosition));

            // A click on a wall without a click board must not be passed on. At most one
            // GroundClickEvent can therefore come from the two sends.
            Send(new ShadowWallClickEvent { shadowWallObject = new GameObject("OtherWall"), sourcePosition = new Vector3(x, 1f, 0f) });
            Send(new ShadowWallClickEvent { shadowWallObject = wall, sourcePosition = new Vector3(x, 1f, 0f) });

            Assert.Equal(passed ? 1 : 0, clicks.Count);
            if (passed)
                AssertNear(new Vector3(x, 0f, -1f), clicks[0]);
        }

        [Fact]
        public void GirlAnswersTheGlobalEvents()
        {
            PlayerMoveCommonController girl = null;
            PickUpItemController pick = null;
            PlayScene.Attic(() =>
            {
                // The mark is turned 90° about y, so its forward is +x. The test expects her to
                // start at the mark facing +x.
                Transform mark = Node("Mark", null, new Vector3(3f, 0f, 1f));
                mark.rotation = Quaternion.Euler(0f, 90f, 0f);
                new GameObject("PuzzlesManager").AddComponent<PuzzlesManager>().initPlayerTrans = mark;   // a fresh start places her
                girl = Girl<PlayerMoveCommonController>(Vector3.zero);
                pick = PlayScene.PickUp(girl.gameObject, new Vector3(3f, 0f, 3f));
            }, TInputManager.InputType.Joystick);
            Renderer mesh = girl.GetComponentInChildren<Renderer>();
            Animator animator = girl.GetComponent<Animator>();

            AssertNear(new Vector3(3f, 0f, 1f), girl.transform.position);
            AssertNear(Vector3.right, girl.transform.forward);

            Send(new GamePlayerVisibleStateEvent { visibleState = false });
            // Hiding her turns off both the first child renderer and her collider, and showing her
            // turns both back on.
            Assert.False(mesh.enabled || girl.GetComponent<Collider>().enabled);
            Send(new GamePlayerVisibleStateEvent { visibleState = true });
            Assert.True(mesh.enabled && girl.GetComponent<Collider>().enabled);

            Send(new ShadowSwitchEvent { isStart = true });
            // While a shadow switch is in progress her animator runs at half speed, and it returns
            // to 1 when the switch ends.
            Assert.Equal(0.5f, animator.speed);
            Send(new ShadowSwitchEvent { isStart = false });
            Assert.Equal(1f, animator.speed);

            pick.SetPlayer(girl.gameObject);                // the pick-up sets "is idle for ik", then clears it
            pick.StartIKProcess();
            bool idleForIK = false;
            // The two bools are sampled on every one of 150 frames, because "is idle for ik" is
            // set only for part of the pick-up and is clear again by the end.
            for (int i = 0; i < 150; i++)
            {
                Host.Step();
                idleForIK |= animator.GetBool("is idle for ik") && animator.GetBool("is near");
            }
            Assert.True(idleForIK);
            Assert.False(animator.GetBool("is idle for ik"));

            // The incline event switches her mode both ways. inclineAngle is set only when
            // enabling.
            Send(new SetInclineMoveModeEvent { enableInclineMoveMode = true, inclineAngle = 30f });
            Assert.Equal(MoveMode.InclineMode, Mode(girl));
            Send(new SetInclineMoveModeEvent { enableInclineMoveMode = false });
            Assert.Equal(MoveMode.NormalMode, Mode(girl));

            Send(new EnableTimelineProxyEvent { enabled = true });
            Assert.True(girl.timelineTrans.gameObject.activeSelf);
        }
    }
}
