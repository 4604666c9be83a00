/*
 * Represents a shadow transfer gate and fans its state out to the ShadowGateEffectManager
 * components below it, while a static list tracks enabled gates. It stores one shadow flag per
 * transfer mode plus a gate state. Those values are pushed to the managers through SetShadowState
 * and SetTransGateState only while the gate is enabled. When disabled, the managers are shown
 * Close and the stored values are kept for re-enabling. Awake collects the managers and picks a
 * PlayMaker FSM; Start pushes the initial state and then applies initEnabled.
 */
namespace Assets.Scripts.Game.Common.GameLogic {
    using Assets.Scripts.Common;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.PostProcessing;
    public class ShadowTransGate : MonoBehaviour {
        /// <summary>
        /// Sequence and Gate are aliases of Player, so only indices 0 and 1 ever reach
        /// _shadowState.
        /// </summary>
        public enum ShadowTransMode { Player, BlackCat, Sequence = Player, Gate = Player }
        /// <summary>
        /// Filled by OnEnable and emptied by OnDisable, so it holds gates whose component is
        /// enabled. The getter returns this same list object.
        /// </summary>
        private static List<ShadowTransGate> transGates = new List<ShadowTransGate>();
        public static List<ShadowTransGate> GetShadowTransGateList() {
            return transGates;
        }
        /// <summary>
        /// Skips a gate already in the list, so repeated enables add it once.
        /// </summary>
        private static void AddShadowTransGate(ShadowTransGate gate) {
            foreach (ShadowTransGate gat in transGates) {
                if (gat == gate) {
                    return;
                }
            }
            transGates.Add(gate);
        }
        private static void RemoveShadowTransGate(ShadowTransGate gate) {
            transGates.Remove(gate);
        }
        protected ShadowTransGateType _transGateType = ShadowTransGateType.Base;
        public float activateDistance = 0.5f;
        protected InteractHintController interactHintCtrl = null;
        private GameObject _activeShadowPath = null;
        public GameObject shadowPath = null;
        public TShadowProjector shadowProjector = null;
        private ShadowGateEffectManager[] shadowEffectManagers = null;
        public float expandThreashold = 0.3f;
        protected float attenDist = 0;
        public GameObject playMakerObj = null;
        public string selectFsmName = null;
        [HideInInspector]
        public PlayMakerFSM playMaker = null;
        public string startTransState = null;
        public string endTransState = null;
        public GameObject activeShadowPath {
            get {
                return _activeShadowPath;
            }
            set {
                _activeShadowPath = value;
            }
        }
        private float _maxTransferDist = 0.5f;
        public float maxTransferDist {
            get {
                return _maxTransferDist;
            }
        }
        private ShadowTransMode _shadowTransMode = ShadowTransMode.Player;
        public ShadowTransMode shadowTransMode {
            get {
                return _shadowTransMode;
            }
            set {
                // Switching mode pushes the stored flag of the new mode to the managers when the
                // gate is enabled.
                if (_shadowTransMode != value) {
                    _shadowTransMode = value;
                    if (enableTransGate) {
                        SetShadowState(_shadowState[(int)value]);
                    }
                }
            }
        }
        public bool playerShadowState {
            get {
                return _shadowState[(int)ShadowTransMode.Player];
            }
            set {
                // The flag is always stored. It reaches the managers only when the gate is enabled
                // and currently in Player mode.
                if (_shadowState[(int)ShadowTransMode.Player] != value) {
                    if (enableTransGate && _shadowTransMode == ShadowTransMode.Player) {
                        SetShadowState(value);
                    }
                    _shadowState[(int)ShadowTransMode.Player] = value;
                }
            }
        }
        public bool blackCatShadowState {
            get {
                return _shadowState[(int)ShadowTransMode.BlackCat];
            }
            set {
                // Follows the same rule as playerShadowState, for BlackCat mode.
                if (_shadowState[(int)ShadowTransMode.BlackCat] != value) {
                    if (enableTransGate && _shadowTransMode == ShadowTransMode.BlackCat) {
                        SetShadowState(value);
                    }
                    _shadowState[(int)ShadowTransMode.BlackCat] = value;
                }
            }
        }
        private ShadowGateEffectState _transGateState = ShadowGateEffectState.StandBy;
        public ShadowGateEffectState transGateState {
            get {
                return _transGateState;
            }
            set {
                // While disabled the value is only stored; enabling the gate pushes it then.
                if (_transGateState != value) {
                    if (enableTransGate) {
                        SetTransGateState(value);
                    }
                    _transGateState = value;
                }
            }
        }
        public ShadowTransGateType transGateType {
            get {
                return _transGateType;
            }
        }
        private bool _enableTransGate = true;
        public bool enableTransGate {
            get {
                return _enableTransGate;
            }
            set {
                // Disabling forces the managers to Close without touching _transGateState.
                // Re-enabling restores the current mode's shadow flag and the stored gate state.
                // The hint controller is enabled only when the gate is both enabled and
                // transferable.
                if (_enableTransGate != value) {
                    _enableTransGate = value;
                    if (interactHintCtrl) {
                        interactHintCtrl.enableHintController = value && _transferable;
                    }
                    if (value) {
                        SetShadowState(_shadowState[(int)_shadowTransMode]);
                        SetTransGateState(_transGateState);
                    } else {
                        SetTransGateState(ShadowGateEffectState.Close);
                    }
                }
            }
        }
        private bool _transferable = true;
        public bool transferable {
            get {
                return _transferable;
            }
            set {
                if (_transferable != value) {
                    if (interactHintCtrl) {
                        interactHintCtrl.enableHintController = value && _enableTransGate;
                    }
                    _transferable = value;
                }
            }
        }
        private bool _showInteractHint = false;
        public bool showInteractHint {
            get {
                return _showInteractHint;
            }
            set {
                if (_showInteractHint != value) {
                    if (interactHintCtrl) {
                        interactHintCtrl.showHint = value;
                    }
                    _showInteractHint = value;
                }
            }
        }
        public bool initEnabled = true;
        /// <summary>
        /// One shadow flag per mode, indexed by ShadowTransMode: Player at 0, BlackCat at 1.
        /// </summary>
        private bool[] _shadowState = new bool[2] { false, false };
        public PostProcessingProfile sampleProfile = null;
        public bool inShadowTransState {
            get;
            set;
        } = false;
        void OnEnable() {
            AddShadowTransGate(this);
        }
        void OnDisable() {
            RemoveShadowTransGate(this);
        }
        /// <summary>
        /// Managers are collected once here, so managers added under the gate later are not driven.
        /// </summary>
        protected virtual void Awake() {
            _transGateType = ShadowTransGateType.Base;
            shadowEffectManagers = GetComponentsInChildren<ShadowGateEffectManager>();
            activeShadowPath = shadowPath;
            inShadowTransState = false;
            // Picks the FSM whose name matches selectFsmName. It falls back to the first FSM when
            // the name is empty or matches none; with no FSMs playMaker stays null.
            if (playMakerObj) {
                PlayMakerFSM[] fsms = playMakerObj.GetComponents<PlayMakerFSM>();
                if (fsms.Length > 0) {
                    if (string.IsNullOrEmpty(selectFsmName)) {
                        playMaker = fsms[0];
                    } else {
                        for (int i = 0; i < fsms.Length; i++) {
                            if (selectFsmName == fsms[i].FsmName) {
                                playMaker = fsms[i];
                                break;
                            }
                        }
                        if (playMaker == null) {
                            playMaker = fsms[0];
                        }
                    }
                }
            }
            for (int i = 0; i < 2; i++) {
                _shadowState[i] = false;
            }
        }
        /// <summary>
        /// The gate state becomes StandBy if the gate is still enabled here, Close otherwise.
        /// Applying initEnabled false afterwards switches the managers to Close while StandBy stays
        /// stored.
        /// </summary>
        protected virtual void Start() {
            SetShadowState(_shadowState[(int)_shadowTransMode]);
            _transGateState = enableTransGate ? ShadowGateEffectState.StandBy : ShadowGateEffectState.Close;
            SetTransGateState(_transGateState);
            enableTransGate = initEnabled;
        }
        /// <summary>
        /// Base gates support no transfer type; every input returns false.
        /// </summary>
        public virtual bool CheckShadowTransTypeSupport(TransferType transType) {
            return false;
        }
        public float GetAttentionDistance() {
            return attenDist;
        }
        /// <summary>
        /// Does nothing before Awake has collected the managers.
        /// </summary>
        protected virtual void SetShadowState(bool state) {
            if (shadowEffectManagers != null) {
                for (int i = 0; i < shadowEffectManagers.Length; i++) {
                    shadowEffectManagers[i].shadowState = state;
                }
            }
        }
        private void SetTransGateState(ShadowGateEffectState state) {
            Debug.Log("[SetTransGateState]name: " + this.gameObject.name + "; state: " + state);
            if (shadowEffectManagers != null) {
                for (int i = 0; i < shadowEffectManagers.Length; i++) {
                    shadowEffectManagers[i].transGateState = state;
                }
            }
        }
    }
}
