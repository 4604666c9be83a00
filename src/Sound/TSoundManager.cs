/*
 * Wraps Wwise sound calls behind a singleton. It posts events and sets states and switches on the
 * sound engine, logging any result that is not a success. It also keeps a list of loaded sound
 * banks for each category, so banks can be unloaded by name or a whole category at once. A ready
 * flag gates event posting and bank work: until Prepare sets it, PostEvent returns 0 and the bank
 * methods log an error and do nothing. When no source object is given, both PostEvent overloads
 * pick a fallback emitter. They make sure it carries an AkGameObj, plus a gravity-free Rigidbody
 * for environment-aware sounds, before posting.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Common;

namespace Assets.Scripts.Sound
{
    /// <summary>
    /// 封装wwise的挂在空对象的方式进行
    /// </summary>
    public class TSoundManager : TMonoSingleton<TSoundManager>
    {
        /// <summary>
        /// Categories of loaded banks. Each value's integer is used as an index into m_loadedBanks,
        /// so the values must stay contiguous from zero.
        /// </summary>
        public enum BankType
        {
            Global,
            Lobby,
            Scene,
        }

        /// <summary>
        /// One list of bank names per BankType, indexed by the enum's integer value. LoadBank fills
        /// it; UnLoadBank and UnloadBanks empty it.
        /// </summary>
        private List<string>[] m_loadedBanks;

        /// <summary>
        /// Only Awake clears this flag and only Prepare sets it. PostEvent, LoadBank, UnLoadBank
        /// and UnloadBanks all check it first.
        /// </summary>
        private bool m_isPrepared;

        public bool isPrepared
        {
            get { return m_isPrepared; }
        }

        /// <summary>
        /// Emitter for events posted without a source object. Only the AK.Wwise.Event overload of
        /// PostEvent falls back to it; the string overload goes straight to the main camera.
        /// </summary>
        public GameObject defaultListenerGameObject;//声音默认播放的对象
        
        public void Awake()
        {
            // Sizes the array from the enum's name count, so with three categories there are three
            // empty lists at indices 0, 1 and 2.
            m_loadedBanks = new List<string>[System.Enum.GetNames(typeof(BankType)).Length];
            for (int i = 0; i < m_loadedBanks.Length; i++)
            {
                m_loadedBanks[i] = new List<string>();
            }
            m_isPrepared = false;
        }

        /// <summary>
        /// 执行初始化相关操作
        /// </summary>
        public void Prepare()
        {
            // Repeat calls return early, so calling Prepare more than once has no further effect.
            if (m_isPrepared)
            {
                return;
            }

            m_isPrepared = true;
        }

        public AKRESULT SetState(string stateGroup, string stateState)
        {
            // The engine's result is returned unchanged even on failure; this method only adds the
            // log.
            AKRESULT akRet = AkSoundEngine.SetState(stateGroup, stateState);
            if (akRet != AKRESULT.AK_Success)
            {
                Debug.LogError("Set State " + stateGroup + "/" + stateState + " Error:" + akRet);
            }
            return akRet;
        }

        public AKRESULT SetSwitch(string switchGroup, string switchState, GameObject srcGameObject)
        {
            AKRESULT akRet = AkSoundEngine.SetSwitch(switchGroup, switchState, srcGameObject);
            if (akRet != AKRESULT.AK_Success)
            {
                Debug.LogError("Set Switch " + switchGroup + "/" + switchState + " Error:" + akRet);
            }
            return akRet;
        }

        /// <summary>
        /// Returns the engine's playing ID, or 0 when the manager is not prepared or the engine
        /// rejects the event, so callers treat 0 as failure. When no source is given, the fallback
        /// order is defaultListenerGameObject, then the main camera, then this manager's own
        /// object.
        /// </summary>
        public uint PostEvent(AK.Wwise.Event eventName, GameObject srcGameObject = null,bool isEnvironmentAware = false)
        {
            if (!m_isPrepared)
            {
                return 0;
            }
            if (srcGameObject == null)
            {
                //没有指定对象，播放默认对象
                if(defaultListenerGameObject != null)
                    srcGameObject = defaultListenerGameObject;
                else if (Camera.main != null)
                {
                    srcGameObject = Camera.main.gameObject;
                }
                else
                {
                    srcGameObject = this.gameObject;
                }
            }

            // The emitter needs an AkGameObj; one is added on first use and reused afterwards.
            // This overload rewrites isEnvironmentAware on every call, so the most recent call
            // decides the flag.
            AkGameObj akGameObj = srcGameObject.GetComponent<AkGameObj>();
            if (akGameObj == null)
            {
                akGameObj = srcGameObject.AddComponent<AkGameObj>();
            }
            if (isEnvironmentAware)//3d效果
            {
                akGameObj.isEnvironmentAware = true;
                Rigidbody rb = srcGameObject.GetComponent<Rigidbody>();
                if (rb == null)
                {
                    // A Rigidbody added here has gravity off so the emitter does not fall; an
                    // existing Rigidbody is left as it is.
                    rb = srcGameObject.AddComponent<Rigidbody>();
                    rb.useGravity = false;
                }
                if (srcGameObject.GetComponent<Collider>() == null)
                {
                    // This only logs: the event is still posted when no Collider is present.
                    Debug.LogError(srcGameObject.name + "isEnvironmentAware 为true，该对象需要Collider");
                }
            }
            else//2d效果
            {
                akGameObj.isEnvironmentAware = false;
            }

            // Posts by numeric ID, cast from the event's ID.
            uint playingId = AkSoundEngine.PostEvent((uint)eventName.ID, srcGameObject);
            if (playingId == 0)
            {
                Debug.LogError("Play Sound " + eventName.ID + " Error!!!");
            }
            return playingId;

        }

        /// <summary>
        /// Same contract as the other overload, with three differences. Empty names are rejected
        /// with 0, and the fallback skips defaultListenerGameObject. The AkGameObj is configured
        /// only when it is newly added, so an existing one keeps its current isEnvironmentAware.
        /// </summary>
        public uint PostEvent(string eventName, GameObject srcGameObject = null, bool isEnvironmentAware = false)
        {
            if (!m_isPrepared)
            {
                return 0;
            }

            if (string.IsNullOrEmpty(eventName))
            {
                Debug.LogError("Play Sound Error!!! Empty Wwise eventName!!!");
                return 0;
            }

            if (srcGameObject == null)
            {
                //没有指定对象，播放默认对象
                if (Camera.main != null)
                {
                    srcGameObject = Camera.main.gameObject;
                }
                else
                {
                    srcGameObject = this.gameObject;
                }
            }
            if (srcGameObject != null)
            {
                AkGameObj akGameObj = srcGameObject.GetComponent<AkGameObj>();
                if (akGameObj == null)
                {
                    akGameObj = srcGameObject.AddComponent<AkGameObj>();
                    if (isEnvironmentAware)
                    {
                        akGameObj.isEnvironmentAware = true;
                        Rigidbody rb = srcGameObject.GetComponent<Rigidbody>();
                        if (rb == null)
                        {
                            rb = srcGameObject.AddComponent<Rigidbody>();
                            rb.useGravity = false;
                        }
                        if (srcGameObject.GetComponent<Collider>() == null)
                        {
                            Debug.LogError(srcGameObject.name+ "isEnvironmentAware 为true，该对象需要Collider");
                        }
                    }
                    else
                    {
                        akGameObj.isEnvironmentAware = false;
                    }
                }
                // Posts by event name and lets the engine resolve the name.
                uint playingId = AkSoundEngine.PostEvent(eventName, srcGameObject);
                if (playingId == 0)
                {
                    Debug.LogError("Play Sound " + eventName + " Error!!!");
                }
                return playingId;
            }

            Debug.LogError("Play Sound " + eventName + " Error!!! SrcGameObject is null!!!");
            return 0;

        }

        /// <summary>
        /// 暂时只在这里使用字符传
        /// </summary>
        public void LoadBank(string bankName, BankType bankType)
        {
            
            // Bookkeeping is per category: one name may be recorded under two categories, but
            // loading it twice into the same category is refused with an error.
            if (!m_isPrepared)
            {
                Debug.LogError("Error!!! Sound System has not prepared :" + bankName);
                return;
            }

            if (m_loadedBanks[(int)bankType].Contains(bankName))
            {
                Debug.LogError("SoundBank " + bankName + " has already Loaded!");
                return;
            }
            // The name is recorded only after the load call returns, so a throwing load leaves no
            // entry.
            AkBankManager.LoadBank(bankName, false, false);
            m_loadedBanks[(int)bankType].Add(bankName);
        }

        public void UnLoadBank(string bankName, BankType bankType)
        {
            if (!m_isPrepared)
            {
                Debug.LogError("Error!!! Sound System has not prepared yet!!!");
                return;
            }
            // List.Remove returns false for a name never loaded in this category, so unknown names
            // are ignored without an unload call.
            if (m_loadedBanks[(int)bankType].Remove(bankName))
            {
                //有移除操作，说明之前载入过
                Debug.Log("SoundBank " + bankName + " will be unloaded!");
                AkBankManager.UnloadBank(bankName);
            }

        }

        public void UnloadBanks(BankType bankType)
        {
            if (!m_isPrepared)
            {
                Debug.LogError("Error!!! Sound System has not prepared yet!!!");
                return;
            }

            // Unloads every bank recorded in the category, then clears the list. For example, with
            // two Scene banks, two unload calls are made and the list ends empty.
            List<string> curBanks = m_loadedBanks[(int)bankType];
            for (int i = 0; i < curBanks.Count; i++)
            {
                Debug.Log("SoundBank " + curBanks[i] + " will be unloaded!");
                AkBankManager.UnloadBank(curBanks[i]);
            }
            curBanks.Clear();
        }

        private uint PlaySound(string eventName, GameObject srcGameObject = null)
        {
            return PostEvent(eventName, srcGameObject);
        }
    }
}
