/*
 * Drives the visual and sound effects of one side of a shadow gate as a small state machine. The
 * owning ShadowTransGate pushes a gate state and a shadow flag through the transGateState and
 * shadowState setters. Both setters feed curEffectState, which keeps at most one pending state in
 * cacheState. Update applies that pending state only while no transition coroutine runs, and
 * ChangeState picks a Transfer coroutine that sequences the book animation, eye glow and particle
 * effects through TransferEffect. The transferProcess flag serializes these coroutines, and the
 * book, light and loop-sound steps are mirrored onto the paired manager that GetPairEffect finds.
 */
namespace Assets.Scripts.Game.Common.GameLogic {
    using System.Collections;
    using UnityEngine;
    public class ShadowGateEffectManager : MonoBehaviour {
        /// <summary>
        /// Each value except None and Max indexes a slot in transEffects. None (-1) means no effect
        /// is playing and is never used as an index; Max gives the array length.
        /// </summary>
        public enum EffectType {
            None = -1,
            EyeGlowAppear,
            EyeGlowDisappear,
            BigEffectOpen,
            BigEffectContinue,
            BigEffectClose,
            SmallEffectOpen,
            SmallEffectContinue,
            SmallEffectClose,
            SmallToBigEffect,
            BigToSmallEffect,
            Max
        }
        /// <summary>
        /// Effect currently faded in. Every transition passes it to TransferEffect as the old index
        /// and then stores the new index here.
        /// </summary>
        private EffectType curEffectIndex = EffectType.None;
        /// <summary>
        /// One ParticleController per EffectType slot, read by casting the enum to int. Each slot a
        /// transition uses is dereferenced without a null check.
        /// </summary>
        public ParticleController[] transEffects = new ParticleController[(int)EffectType.Max];
        public float maxTransEffectTime = 2;
        /// <summary>
        /// Driven through its OpenBook bool parameter, without a null check, in Start and in every
        /// book change.
        /// </summary>
        public Animator bookAnimtor = null;
        /// <summary>
        /// Seconds waited after the close animation starts before the eye glow may return.
        /// </summary>
        public float bookAnimTime = 0.7f;
        /// <summary>
        /// Seconds waited after the book starts opening before the next effect starts.
        /// </summary>
        public float bookOpenDelay = 0.5f;
        /// <summary>
        /// Seconds a Close effect is given before the book starts closing. The wait is timed and is
        /// not tied to the effect finishing.
        /// </summary>
        public float bookCloseDelay = 2;
        /// <summary>
        /// Compared against shadowState to choose between the gate's state and Uncontrolled. The
        /// pair is the manager holding the opposite value. Book open and close sounds are posted
        /// only when this is false, so a pair plays them once.
        /// </summary>
        public bool forShadowSide = false;
        private ShadowTransGate transGate = null;
        /// <summary>
        /// State whose effects are shown. It stays Invalid until Update applies the first request.
        /// </summary>
        private ShadowGateEffectState curState = ShadowGateEffectState.Invalid;
        /// <summary>
        /// Pending state for Update to apply, or Invalid when nothing is pending. Only the latest
        /// request is kept.
        /// </summary>
        private ShadowGateEffectState cacheState = ShadowGateEffectState.Invalid;
        /// <summary>
        /// Last state received from the gate, kept so it can be requested again when shadowState
        /// returns to match forShadowSide.
        /// </summary>
        private ShadowGateEffectState _transGateState = ShadowGateEffectState.Invalid;
        private bool _shadowState = false;
        /// <summary>
        /// Reset to zero by TransferEffect, and reused as the timer for the book-closing wait.
        /// </summary>
        private float timeCounter = 0;
        /// <summary>
        /// True while a transition coroutine runs. Update starts no new transition, and light or
        /// book requests queued by the pair wait until it clears.
        /// </summary>
        private bool transferProcess = false;
        private bool bookState = false;
        /// <summary>
        /// Set when the pair queues a book change on this manager. It is cleared when this manager
        /// dispatches its own book change, which cancels a queued request still waiting on
        /// transferProcess.
        /// </summary>
        private bool setBookStateByOutside = false;
        /// <summary>
        /// True while this manager plays the opening loop sound. The pair reads it so that both do
        /// not start the loop together.
        /// </summary>
        private bool _effectSoundState = false;
        /// <summary>
        /// A request equal to curState clears the pending one instead of queuing it. So a state
        /// that flips away and back before Update runs plays no transition.
        /// </summary>
        private void AddStateCache(ShadowGateEffectState newState) {
            if (curState == newState) {
                cacheState = ShadowGateEffectState.Invalid;
            } else {
                cacheState = newState;
            }
        }
        /// <summary>
        /// Setting a new value re-derives the requested state. When the flag differs from
        /// forShadowSide the effect goes to Uncontrolled; otherwise the gate's last state is
        /// requested again. For example, with forShadowSide false, setting true requests
        /// Uncontrolled, and setting false again restores the gate state.
        /// </summary>
        public bool shadowState {
            get {
                return _shadowState;
            }
            set {
                if (_shadowState != value) {
                    _shadowState = value;
                    if (_shadowState != forShadowSide) {
                        curEffectState = ShadowGateEffectState.Uncontrolled;
                    } else {
                        curEffectState = _transGateState;
                    }
                }
            }
        }
        public bool effectSoundState {
            get {
                return _effectSoundState;
            }
        }
        /// <summary>
        /// For ordinary gates the pair is a manager under the same gate with the opposite
        /// forShadowSide, and the last one found wins. For Teleport gates it is the first manager
        /// under the linked teleportTransObj gate, whatever its side. Returns null when there is
        /// none, and callers then skip the pair.
        /// </summary>
        private ShadowGateEffectManager GetPairEffect() {
            ShadowGateEffectManager pairEffect = null;
            if (transGate.transGateType != ShadowTransGateType.Teleport) {
                ShadowGateEffectManager[] effectManagers = transGate.gameObject.GetComponentsInChildren<ShadowGateEffectManager>();
                for (int i = 0; i < effectManagers.Length; i++) {
                    if (effectManagers[i].forShadowSide != forShadowSide) {
                        pairEffect = effectManagers[i];
                    }
                }
            } else {
                // Treats a Teleport gate as a TeleportShadowTransGate. When there is no linked
                // gate, the result stays null.
                ShadowTransGate pairGate = (transGate as TeleportShadowTransGate).teleportTransObj;
                if (pairGate) {
                    pairEffect = pairGate.gameObject.GetComponentInChildren<ShadowGateEffectManager>();
                }
            }
            return pairEffect;
        }
        /// <summary>
        /// With dispatch true this only forwards the request to the pair with dispatch false, which
        /// queues ChangeLightState there. The forwarded false stops the call bouncing back. This
        /// manager's own light is changed by the calling Transfer coroutine, which runs
        /// ChangeLightStateProcess inline.
        /// </summary>
        public void SetLightState(bool state, bool dispatch = true) {
            if (dispatch) {
                ShadowGateEffectManager pairEffect = GetPairEffect();
                if (pairEffect) {
                    pairEffect.SetLightState(state, false);
                }
            } else {
                StartCoroutine(ChangeLightState(state));
            }
        }
        /// <summary>
        /// Forwards like SetLightState. Dispatching first clears setBookStateByOutside here, so a
        /// book request the pair queued on this manager and that is still waiting gets dropped.
        /// </summary>
        public void SetBookState(bool state, bool enableLight, bool dispatch = true) {
            if (dispatch) {
                setBookStateByOutside = false;
                ShadowGateEffectManager pairEffect = GetPairEffect();
                if (pairEffect) {
                    pairEffect.SetBookState(state, enableLight, false);
                }
            } else {
                StartCoroutine(ChangeBookState(state, enableLight));
            }
        }
        /// <summary>
        /// Fading is read during fade in or out, and stopped once the effect has ended. Continue
        /// effects and EyeGlowAppear are waited on for fading only; effects that are replaced
        /// afterwards are waited on for both.
        /// </summary>
        private bool CheckEffectFading(EffectType type) {
            return transEffects[(int)type].isFading;
        }
        private bool CheckEffectStopped(EffectType type) {
            return transEffects[(int)type].isStopped;
        }
        /// <summary>
        /// Runs a light change requested by the pair. It waits a frame at a time until this
        /// manager's own transition ends, then holds transferProcess so Update cannot start another
        /// transition meanwhile.
        /// </summary>
        IEnumerator ChangeLightState(bool state) {
            while (transferProcess) {
                yield return null;
            }
            transferProcess = true;
            yield return ChangeLightStateProcess(state);
            transferProcess = false;
        }
        /// <summary>
        /// Turning on fades EyeGlowAppear in and returns once that fade ends. Turning off swaps to
        /// EyeGlowDisappear, waits until it has faded and fully stopped, then fades it out so
        /// curEffectIndex ends at None.
        /// </summary>
        IEnumerator ChangeLightStateProcess(bool state) {
            if (state) {
                TransferEffect(curEffectIndex, EffectType.EyeGlowAppear);
                curEffectIndex = EffectType.EyeGlowAppear;
                while (CheckEffectFading(curEffectIndex)) {
                    yield return null;
                }
            } else {
                TransferEffect(curEffectIndex, EffectType.EyeGlowDisappear);
                curEffectIndex = EffectType.EyeGlowDisappear;
                while (CheckEffectFading(curEffectIndex) || !CheckEffectStopped(curEffectIndex)) {
                    yield return null;
                }
                TransferEffect(curEffectIndex, EffectType.None);
                curEffectIndex = EffectType.None;
            }
        }
        /// <summary>
        /// Unlike ChangeLightState, the queued request is abandoned if this manager dispatches its
        /// own book change before transferProcess clears, because SetBookState clears
        /// setBookStateByOutside.
        /// </summary>
        IEnumerator ChangeBookState(bool state, bool enableLight) {
            setBookStateByOutside = true;
            while (transferProcess) {
                if (!setBookStateByOutside) {
                    break;
                }
                yield return null;
            }
            if (setBookStateByOutside) {
                transferProcess = true;
                yield return ChangeBookStateProcess(state, enableLight);
                transferProcess = false;
            }
        }
        /// <summary>
        /// Does nothing when the book is already in the requested state. For example, Uncontrolled
        /// leaves the book open, so going from there to Activate moves straight on to the small
        /// effects. Opening clears the eye glow first when enableLight is set; closing brings the
        /// glow back after the close animation time.
        /// </summary>
        IEnumerator ChangeBookStateProcess(bool state, bool enableLight) {
            if (state != bookState) {
                bookState = state;
                if (state) {
                    if (enableLight) {
                        TransferEffect(curEffectIndex, EffectType.EyeGlowDisappear);
                        curEffectIndex = EffectType.EyeGlowDisappear;
                        while (CheckEffectFading(curEffectIndex) || !CheckEffectStopped(curEffectIndex)) {
                            yield return null;
                        }
                    }
                    bookAnimtor.SetBool("OpenBook", true);
                    if (!forShadowSide) {
                        AkSoundEngine.PostEvent("Play_SFX_Book_Open_Mono", this.gameObject);
                    }
                    // Local counter, separate from the timeCounter field. At least bookOpenDelay
                    // seconds of frame time pass; 0.5 s at 60 fps is about 30 frames.
                    float timeCounter = 0;
                    while (timeCounter < bookOpenDelay) {
                        timeCounter += Time.deltaTime;
                        yield return null;
                    }
                } else {
                    bookAnimtor.SetBool("OpenBook", false);
                    if (!forShadowSide) {
                        AkSoundEngine.PostEvent("Play_SFX_Book_Close_Mono", this.gameObject);
                    }
                    // Uses the field counter, which TransferEffect also resets. The wait lasts
                    // bookAnimTime seconds before the glow may reappear.
                    this.timeCounter = 0;
                    while (this.timeCounter < bookAnimTime) {
                        this.timeCounter += Time.deltaTime;
                        yield return null;
                    }
                    if (enableLight) {
                        TransferEffect(curEffectIndex, EffectType.EyeGlowAppear);
                        curEffectIndex = EffectType.EyeGlowAppear;
                        while (CheckEffectFading(curEffectIndex)) {
                            yield return null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Only a change is forwarded; setting the same state again requests nothing.
        /// </summary>
        public ShadowGateEffectState transGateState {
            set {
                if (_transGateState != value) {
                    _transGateState = value;
                    curEffectState = value;
                }
            }
        }
        /// <summary>
        /// Write-only entry to the queue. The value is requested only when shadowState matches
        /// forShadowSide; otherwise Uncontrolled is requested instead.
        /// </summary>
        public ShadowGateEffectState curEffectState {
            set {
                if (shadowState == forShadowSide) {
                    AddStateCache(value);
                } else {
                    AddStateCache(ShadowGateEffectState.Uncontrolled);
                }
            }
        }
        /// <summary>
        /// Each Transfer coroutine sets transferProcess on entry and clears it at the end, so
        /// Update queues later requests behind it. Light and book steps are dispatched to the pair
        /// first, then run here inline.
        /// </summary>
        IEnumerator TransferCloseToStandby() {
            transferProcess = true;
            SetLightState(true);
            yield return ChangeLightStateProcess(true);
            transferProcess = false;
        }
        IEnumerator TransferStandbyToClose() {
            transferProcess = true;
            SetLightState(false);
            yield return ChangeLightStateProcess(false);
            transferProcess = false;
        }
        /// <summary>
        /// Opens the book after clearing the glow, plays SmallEffectOpen to completion, then fades
        /// in SmallEffectContinue. It returns once that fade-in ends.
        /// </summary>
        IEnumerator TransferStandbyToActive() {
            transferProcess = true;
            SetBookState(true, true);
            yield return ChangeBookStateProcess(true, true);
            TransferEffect(curEffectIndex, EffectType.SmallEffectOpen);
            curEffectIndex = EffectType.SmallEffectOpen;
            while (CheckEffectFading(curEffectIndex) || !CheckEffectStopped(curEffectIndex)) {
                yield return null;
            }
            TransferEffect(curEffectIndex, EffectType.SmallEffectContinue);
            curEffectIndex = EffectType.SmallEffectContinue;
            while (CheckEffectFading(curEffectIndex)) {
                yield return null;
            }
            transferProcess = false;
        }
        /// <summary>
        /// Starts SmallEffectClose and gives it bookCloseDelay seconds. It then closes the book and
        /// brings the glow back; the glow transfer also fades the close effect out.
        /// </summary>
        IEnumerator TransferActiveToStandby() {
            transferProcess = true;
            TransferEffect(curEffectIndex, EffectType.SmallEffectClose);
            curEffectIndex = EffectType.SmallEffectClose;
            float timeCounter = 0;
            while (timeCounter < bookCloseDelay) {
                timeCounter += Time.deltaTime;
                yield return null;
            }
            SetBookState(false, true);
            yield return ChangeBookStateProcess(false, true);
            transferProcess = false;
        }
        IEnumerator TransferCloseToActive() {
            transferProcess = true;
            SetBookState(true, false);
            yield return ChangeBookStateProcess(true, false);
            TransferEffect(curEffectIndex, EffectType.SmallEffectOpen);
            curEffectIndex = EffectType.SmallEffectOpen;
            while (CheckEffectFading(curEffectIndex) || !CheckEffectStopped(curEffectIndex)) {
                yield return null;
            }
            TransferEffect(curEffectIndex, EffectType.SmallEffectContinue);
            curEffectIndex = EffectType.SmallEffectContinue;
            while (CheckEffectFading(curEffectIndex)) {
                yield return null;
            }
            transferProcess = false;
        }
        /// <summary>
        /// Follows the standby path but with the light off, so no effect is swapped after the book
        /// closes.
        /// </summary>
        IEnumerator TransferActiveToClose() {
            transferProcess = true;
            TransferEffect(curEffectIndex, EffectType.SmallEffectClose);
            curEffectIndex = EffectType.SmallEffectClose;
            float timeCounter = 0;
            while (timeCounter < bookCloseDelay) {
                timeCounter += Time.deltaTime;
                yield return null;
            }
            SetBookState(false, false);
            yield return ChangeBookStateProcess(false, false);
            transferProcess = false;
        }
        /// <summary>
        /// Opens the book without touching the glow and plays BigEffectOpen to completion. It then
        /// starts the loop sound and fades in BigEffectContinue.
        /// </summary>
        IEnumerator TransferCloseToCanUse() {
            transferProcess = true;
            SetBookState(true, false);
            yield return ChangeBookStateProcess(true, false);
            TransferEffect(curEffectIndex, EffectType.BigEffectOpen);
            curEffectIndex = EffectType.BigEffectOpen;
            while (CheckEffectFading(curEffectIndex) || !CheckEffectStopped(curEffectIndex)) {
                yield return null;
            }
            // May wait here until the pair has stopped its loop sound.
            yield return SetEffectSoundState(true);
            TransferEffect(curEffectIndex, EffectType.BigEffectContinue);
            curEffectIndex = EffectType.BigEffectContinue;
            while (CheckEffectFading(curEffectIndex)) {
                yield return null;
            }
            transferProcess = false;
        }
        /// <summary>
        /// The loop sound is stopped first, which releases a pair waiting in SetEffectSoundState.
        /// </summary>
        IEnumerator TransferCanUseToClose() {
            transferProcess = true;
            yield return SetEffectSoundState(false);
            TransferEffect(curEffectIndex, EffectType.BigEffectClose);
            curEffectIndex = EffectType.BigEffectClose;
            float timeCounter = 0;
            while (timeCounter < bookCloseDelay) {
                timeCounter += Time.deltaTime;
                yield return null;
            }
            SetBookState(false, false);
            yield return ChangeBookStateProcess(false, false);
            transferProcess = false;
        }
        /// <summary>
        /// Fades the small effect out to None but leaves the book open and bookState true.
        /// </summary>
        IEnumerator TransferActiveToUncontrolled() {
            transferProcess = true;
            TransferEffect(curEffectIndex, EffectType.SmallEffectClose);
            curEffectIndex = EffectType.SmallEffectClose;
            while (CheckEffectFading(curEffectIndex) || !CheckEffectStopped(curEffectIndex)) {
                yield return null;
            }
            TransferEffect(curEffectIndex, EffectType.None);
            curEffectIndex = EffectType.None;
            transferProcess = false;
        }
        IEnumerator TransferUncontrolledToActive() {
            transferProcess = true;
            SetBookState(true, false);
            yield return ChangeBookStateProcess(true, false);
            TransferEffect(curEffectIndex, EffectType.SmallEffectOpen);
            curEffectIndex = EffectType.SmallEffectOpen;
            while (CheckEffectFading(curEffectIndex) || !CheckEffectStopped(curEffectIndex)) {
                yield return null;
            }
            TransferEffect(curEffectIndex, EffectType.SmallEffectContinue);
            curEffectIndex = EffectType.SmallEffectContinue;
            while (CheckEffectFading(curEffectIndex)) {
                yield return null;
            }
            transferProcess = false;
        }
        IEnumerator TransferStandByToCanUse() {
            transferProcess = true;
            SetBookState(true, true);
            yield return ChangeBookStateProcess(true, true);
            TransferEffect(curEffectIndex, EffectType.BigEffectOpen);
            curEffectIndex = EffectType.BigEffectOpen;
            while (CheckEffectFading(curEffectIndex) || !CheckEffectStopped(curEffectIndex)) {
                yield return null;
            }
            yield return SetEffectSoundState(true);
            TransferEffect(curEffectIndex, EffectType.BigEffectContinue);
            curEffectIndex = EffectType.BigEffectContinue;
            while (CheckEffectFading(curEffectIndex)) {
                yield return null;
            }
            transferProcess = false;
        }
        IEnumerator TransferCanUseToStandBy() {
            transferProcess = true;
            yield return SetEffectSoundState(false);
            TransferEffect(curEffectIndex, EffectType.BigEffectClose);
            curEffectIndex = EffectType.BigEffectClose;
            float timeCounter = 0;
            while (timeCounter < bookCloseDelay) {
                timeCounter += Time.deltaTime;
                yield return null;
            }
            SetBookState(false, true);
            yield return ChangeBookStateProcess(false, true);
            transferProcess = false;
        }
        /// <summary>
        /// The book is already open here, so SmallToBigEffect bridges the two loops without
        /// reopening it.
        /// </summary>
        IEnumerator TransferActiveToCanUse() {
            transferProcess = true;
            TransferEffect(curEffectIndex, EffectType.SmallToBigEffect);
            curEffectIndex = EffectType.SmallToBigEffect;
            while (CheckEffectFading(curEffectIndex) || !CheckEffectStopped(curEffectIndex)) {
                yield return null;
            }
            yield return SetEffectSoundState(true);
            TransferEffect(curEffectIndex, EffectType.BigEffectContinue);
            curEffectIndex = EffectType.BigEffectContinue;
            while (CheckEffectFading(curEffectIndex)) {
                yield return null;
            }
            transferProcess = false;
        }
        /// <summary>
        /// Stops the loop sound, then bridges back with BigToSmallEffect and fades in
        /// SmallEffectContinue.
        /// </summary>
        IEnumerator TransferCanUseToActive() {
            transferProcess = true;
            yield return SetEffectSoundState(false);
            TransferEffect(curEffectIndex, EffectType.BigToSmallEffect);
            curEffectIndex = EffectType.BigToSmallEffect;
            while (CheckEffectFading(curEffectIndex) || !CheckEffectStopped(curEffectIndex)) {
                yield return null;
            }
            TransferEffect(curEffectIndex, EffectType.SmallEffectContinue);
            curEffectIndex = EffectType.SmallEffectContinue;
            while (CheckEffectFading(curEffectIndex)) {
                yield return null;
            }
            transferProcess = false;
        }
        IEnumerator TransferUncontrolledToCanUse() {
            transferProcess = true;
            SetBookState(true, false);
            yield return ChangeBookStateProcess(true, false);
            TransferEffect(curEffectIndex, EffectType.BigEffectOpen);
            curEffectIndex = EffectType.BigEffectOpen;
            while (CheckEffectFading(curEffectIndex) || !CheckEffectStopped(curEffectIndex)) {
                yield return null;
            }
            yield return SetEffectSoundState(true);
            TransferEffect(curEffectIndex, EffectType.BigEffectContinue);
            curEffectIndex = EffectType.BigEffectContinue;
            while (CheckEffectFading(curEffectIndex)) {
                yield return null;
            }
            transferProcess = false;
        }
        /// <summary>
        /// Ends with no effect playing and the book still open, matching
        /// TransferActiveToUncontrolled.
        /// </summary>
        IEnumerator TransferCanUseToUncontrolled() {
            transferProcess = true;
            yield return SetEffectSoundState(false);
            TransferEffect(curEffectIndex, EffectType.BigEffectClose);
            curEffectIndex = EffectType.BigEffectClose;
            while (CheckEffectFading(curEffectIndex) || !CheckEffectStopped(curEffectIndex)) {
                yield return null;
            }
            TransferEffect(curEffectIndex, EffectType.None);
            curEffectIndex = EffectType.None;
            transferProcess = false;
        }
        /// <summary>
        /// From Uncontrolled only the book needs closing. enableLight true gives StandBy its eye
        /// glow; false leaves it dark for Close.
        /// </summary>
        private IEnumerator TransferUncontrolledToBookClosed(bool enableLight) {
            transferProcess = true;
            SetBookState(false, enableLight);
            yield return ChangeBookStateProcess(false, enableLight);
            transferProcess = false;
        }
        /// <summary>
        /// Turning on waits frame by frame while the pair still reports its loop sound on, then
        /// posts the loop and sets the flag in the same frame. Turning off stops the loop at once.
        /// Either way one extra frame passes before returning.
        /// </summary>
        IEnumerator SetEffectSoundState(bool state) {
            ShadowGateEffectManager pairEffect = GetPairEffect();
            if (state) {
                if (pairEffect != null) {
                    while (pairEffect.effectSoundState) {
                        yield return null;
                    }
                }
                AkSoundEngine.PostEvent("Play_SFX_Book_Opening_LP_Mono", this.gameObject);
                Debug.Log("[SetEffectSoundState][true]name: " + this.gameObject.name);
                _effectSoundState = true;
            } else {
                AkSoundEngine.PostEvent("Stop_SFX_Book_Opening_LP_Mono", this.gameObject);
                Debug.Log("[SetEffectSoundState][false]name: " + this.gameObject.name);
                _effectSoundState = false;
            }
            yield return null;
        }
        /// <summary>
        /// Maps a (from, to) pair to one Transfer coroutine. Combinations not listed, including any
        /// from Invalid, start nothing, yet Update still records newState as current. For example,
        /// the gate's first StandBy arrives as Invalid to StandBy, so no glow plays then.
        /// </summary>
        void ChangeState(ShadowGateEffectState orgState, ShadowGateEffectState newState) {
            Debug.Log("[ChangeState]gateName: " + transGate.gameObject.name + "; effectname: " + this.gameObject.name + "; orgState: " + orgState + "; newState: " + newState);
            switch (orgState) {
            case ShadowGateEffectState.Close: {
                if (newState == ShadowGateEffectState.StandBy) {
                    StartCoroutine(TransferCloseToStandby());
                } else if (newState == ShadowGateEffectState.Activate) {
                    StartCoroutine(TransferCloseToActive());
                } else if (newState == ShadowGateEffectState.CanUse) {
                    StartCoroutine(TransferCloseToCanUse());
                }
                break;
            }
            case ShadowGateEffectState.StandBy: {
                if (newState == ShadowGateEffectState.Activate) {
                    StartCoroutine(TransferStandbyToActive());
                } else if (newState == ShadowGateEffectState.Close) {
                    StartCoroutine(TransferStandbyToClose());
                } else if (newState == ShadowGateEffectState.CanUse) {
                    StartCoroutine(TransferStandByToCanUse());
                }
                break;
            }
            case ShadowGateEffectState.Activate: {
                if (newState == ShadowGateEffectState.Uncontrolled) {
                    StartCoroutine(TransferActiveToUncontrolled());
                } else if (newState == ShadowGateEffectState.CanUse) {
                    StartCoroutine(TransferActiveToCanUse());
                } else if (newState == ShadowGateEffectState.StandBy) {
                    StartCoroutine(TransferActiveToStandby());
                } else if (newState == ShadowGateEffectState.Close) {
                    StartCoroutine(TransferActiveToClose());
                }
                break;
            }
            case ShadowGateEffectState.CanUse: {
                if (newState == ShadowGateEffectState.Uncontrolled) {
                    StartCoroutine(TransferCanUseToUncontrolled());;
                } else if (newState == ShadowGateEffectState.Activate) {
                    StartCoroutine(TransferCanUseToActive());
                } else if (newState == ShadowGateEffectState.StandBy) {
                    StartCoroutine(TransferCanUseToStandBy());
                } else if (newState == ShadowGateEffectState.Close) {
                    StartCoroutine(TransferCanUseToClose());
                }
                break;
            }
            case ShadowGateEffectState.Uncontrolled: {
                if (newState == ShadowGateEffectState.Activate) {
                    StartCoroutine(TransferUncontrolledToActive());
                } else if (newState == ShadowGateEffectState.CanUse) {
                    StartCoroutine(TransferUncontrolledToCanUse());
                } else if (newState == ShadowGateEffectState.StandBy) {
                    StartCoroutine(TransferUncontrolledToBookClosed(true));
                } else if (newState == ShadowGateEffectState.Close) {
                    StartCoroutine(TransferUncontrolledToBookClosed(false));
                }
                break;
            }
            default: break;
            }
        }
        /// <summary>
        /// Fades the old effect out and the new one in after a delay. From a playing effect the
        /// delay is its fadeOutTime minus blendTime, clamped at zero, so the two overlap;
        /// fadeOutTime 1.0 and blendTime 0.3 start the new one after 0.7 s. From None the delay is
        /// the new effect's own fadeInTime. Passing None as newIndex only fades out.
        /// </summary>
        void TransferEffect(EffectType orgIndex, EffectType newIndex) {
            if (orgIndex == newIndex) {
                return;
            }
            float delay = 0;
            if (orgIndex != EffectType.None) {
                transEffects[(int)orgIndex].FadeOut();
                delay = transEffects[(int)orgIndex].fadeOutTime - transEffects[(int)orgIndex].blendTime;
                if (delay < 0) {
                    delay = 0;
                }
            }
            if (newIndex != EffectType.None) {
                if (orgIndex == EffectType.None) {
                    delay = transEffects[(int)newIndex].fadeInTime;
                }
                transEffects[(int)newIndex].FadeIn(delay);
                timeCounter = 0;
            }
        }
        /// <summary>
        /// The gate is read from the direct parent's ShadowTransGate. GetPairEffect and ChangeState
        /// depend on it being found there.
        /// </summary>
        void Awake() {
            transGate = transform.parent.gameObject.GetComponent<ShadowTransGate>();
            curEffectIndex = EffectType.None;
        }
        /// <summary>
        /// Starts with the book closed, matching bookState false.
        /// </summary>
        void Start() {
            bookAnimtor.SetBool("OpenBook", false);
        }
        /// <summary>
        /// Applies at most one pending state per frame, and only when no transition is running.
        /// ChangeState's coroutine sets transferProcess before its first yield.
        /// </summary>
        void Update() {
            if (!transferProcess) {
                if (cacheState != ShadowGateEffectState.Invalid) {
                    ChangeState(curState, cacheState);
                    curState = cacheState;
                    cacheState = ShadowGateEffectState.Invalid;
                }
            }
        }
    }
}
