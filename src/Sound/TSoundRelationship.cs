/*
 * Maps designer-chosen string keys to Wwise events and emitter objects, so sounds can be played by
 * key. Awake ensures a MainBankKeyCollection child exists and gathers every TSoundObjectCollection
 * entry beneath this object into a dictionary. It then picks the default emitter objects for
 * TSoundManager, prepares the manager and loads extra banks into the Scene category. PlayForKey
 * looks up an entry and posts its event on the entry's own object or on one of the two defaults.
 * OnDestroy unloads the Scene category.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Common;

namespace Assets.Scripts.Sound
{
    /// <summary>
    /// 为了音效策划方便，做了key的方式
    /// </summary>
    public class TSoundRelationship: TGameObjectSingleton<TSoundRelationship>
    {

		/// <summary>
		/// Banks loaded into the Scene category on Awake. An entry named Main is skipped; the
		/// static Prepare loads that name into the Global category.
		/// </summary>
		public AK.Wwise.Bank[] AwakeSoundBank;

        /// <summary>
        /// Key-to-entry lookup, built in Awake and rebuilt by checkRelationship. It is null until
        /// one of them runs, and PlayForKey treats a null lookup as a silent miss.
        /// </summary>
        private Dictionary<string, TSoundObjectCollection.GameObjectForWiseName> m_relationship;

		/// <summary>
		/// Environment-aware emitter for entries with no object of their own. When created here it
		/// carries an AkGameObj, a gravity-free Rigidbody and a BoxCollider.
		/// </summary>
		private GameObject m_DefaultListenerChildGameObject;

        public bool isDebug=false;

        /// <summary>
        /// Returns null both for an unknown key and before the dictionary exists.
        /// </summary>
        TSoundObjectCollection.GameObjectForWiseName GameObjectForEventname(string key)
        {
            TSoundObjectCollection.GameObjectForWiseName gameObjectForWiseName;
            if (m_relationship != null && m_relationship.TryGetValue(key, out gameObjectForWiseName))
            {
                return gameObjectForWiseName;
            }
            return null;
        }

        /// <summary>
        /// 根据key播放声音
        /// </summary>
        /// <param name="key"></param>
        public void PlayForKey(string key)
        {
            // Empty keys are rejected before lookup, since Dictionary.TryGetValue throws on a null
            // key.
            if (string.IsNullOrEmpty(key))
            {
                Debug.LogError("the key is null or empty");
                return;
            }
            // Emitter choice for a found entry: its own object first. Otherwise a 2D entry uses
            // TSoundManager's defaultListenerGameObject and an environment-aware entry uses
            // m_DefaultListenerChildGameObject. A missing emitter is logged instead of played.
            TSoundObjectCollection.GameObjectForWiseName gameObjectForWiseName = GameObjectForEventname(key);
            if (gameObjectForWiseName != null)
            {
                if (gameObjectForWiseName.gameobjct != null)
                {
                    uint playingID = TSoundManager.instance.PostEvent(gameObjectForWiseName.eventName, gameObjectForWiseName.gameobjct, gameObjectForWiseName.environmentAware);
                    if (playingID == 0)
                    {
                        Debug.LogError(key + "事件存在问题");
                    }
                }
                else if(gameObjectForWiseName.environmentAware == false)//播放二维声音
                {
                    if (TSoundManager.instance.defaultListenerGameObject != null)
                    {
                        uint playingID = TSoundManager.instance.PostEvent(gameObjectForWiseName.eventName, TSoundManager.instance.defaultListenerGameObject, gameObjectForWiseName.environmentAware);
                        if (playingID == 0)
                        {
                            Debug.LogError(key + "事件存在问题");
                        }
                        else if (isDebug)
                        {
                            Debug.Log("play the key:" + key);
                        }
                    }
                    else
                    {
                        Debug.LogError(key + "不能播放，由于没有设置默认声音");
                    }
                }
				else if(m_DefaultListenerChildGameObject!=null)
				{
					var playid = TSoundManager.instance.PostEvent(gameObjectForWiseName.eventName, m_DefaultListenerChildGameObject, gameObjectForWiseName.environmentAware);
					if (playid == 0)
					{
						Debug.LogError(key + "事件存在问题");
					}
				}
				else
                {
					Debug.LogError(key + "不能播放，由于没有设置默认子声音");
                }
            }
            else
            {
                // A missing key is logged only once the dictionary exists, so calls made before
                // Awake fail silently.
                if (m_relationship != null)
                {
                    Debug.LogError(key + " 不存在");
                }
            }
        }

        /// <summary>
        /// 进行初始化工作
        /// </summary>
        public static void Prepare ()
        {
            // Only a call that finds the manager unprepared loads Main as a Global bank. Awake
            // prepares the manager, so calling this after Awake loads nothing.
            if (!TSoundManager.instance.isPrepared)
            {
                TSoundManager.instance.Prepare();
                TSoundManager.instance.LoadBank("Main", TSoundManager.BankType.Global);
            }
        }

        // Use this for initialization
        void Awake()
        {
            //添加常驻key
            if(transform.Find("MainBankKeyCollection") == null)
            {
                // Instantiates the resident key collection from Resources as a child, so the scan
                // below picks up its entries. The name is reset from Unity's "(Clone)" form so
                // Find matches it next time.
                var hardObj = Resources.Load("Common/MainBankKeyCollection") as GameObject;
                var go =GameObject.Instantiate(hardObj, transform) as GameObject;
                go.name = "MainBankKeyCollection";
            }

            //添加key值对应载体
            m_relationship = new Dictionary<string, TSoundObjectCollection.GameObjectForWiseName>();
            // GetComponentsInChildren includes this object's own active components. For a
            // duplicate key the first entry found is kept and later ones are only logged.
            TSoundObjectCollection[] cols = gameObject.transform.GetComponentsInChildren<TSoundObjectCollection>();
            foreach (TSoundObjectCollection col in cols)
            {
                foreach (TSoundObjectCollection.GameObjectForWiseName goName in col.relationCollection)
                {
                    if (!m_relationship.ContainsKey(goName.key))
                    {
                        m_relationship.Add(goName.key, goName);
                    }
                    else
                    {
                        Debug.LogError(goName.key + "不能重复");
                    }
                }
            }

			// With a TFollowPlayer in the scene, that object becomes the 2D default emitter, and
			// its FollowPlayerEnvAware child (or a new child) becomes the environment-aware one.
			// Without it, both emitters are created under this object.
			TFollowPlayer tFp = FindObjectOfType<TFollowPlayer> ();
			if (tFp != null) {
				var child = tFp.gameObject.transform.Find ("FollowPlayerEnvAware");
				GameObject followPlayerGameObject = tFp.gameObject;
				TSoundManager.instance.defaultListenerGameObject = followPlayerGameObject;

				if (child == null) {
					m_DefaultListenerChildGameObject = new GameObject ("DefaultListenerChildGameObject");
					m_DefaultListenerChildGameObject.transform.parent = followPlayerGameObject.transform;
					m_DefaultListenerChildGameObject.AddComponent<AkGameObj> ();
					Rigidbody rb = m_DefaultListenerChildGameObject.AddComponent<Rigidbody> ();
					rb.useGravity = false;
					m_DefaultListenerChildGameObject.AddComponent<BoxCollider> ();
				} else {
					//存在该对象默认声音添加到该对象上
					m_DefaultListenerChildGameObject = child.gameObject;
				}
			} else {
				//默认声音挂在该对象上
				GameObject go = new GameObject ("defaultListenerGameObject");
				go.transform.parent = this.transform;
				// The parent stays 2D; only its child gets the physics parts an environment-aware
				// emitter needs.
				bool isenvironment = false;
				var ageGoj = go.AddComponent<AkGameObj> ();
				ageGoj.isEnvironmentAware = isenvironment;
				TSoundManager.instance.defaultListenerGameObject = go;

				{
					m_DefaultListenerChildGameObject = new GameObject ("DefaultListenerChildGameObject");
					m_DefaultListenerChildGameObject.transform.parent = go.transform;
					m_DefaultListenerChildGameObject.AddComponent<AkGameObj> ();
					Rigidbody rb = m_DefaultListenerChildGameObject.AddComponent<Rigidbody> ();
					rb.useGravity = false;
					m_DefaultListenerChildGameObject.AddComponent<BoxCollider> ();
				} 
				Debug.Log ("创建 defaultListenerGameObject ");
			}
				
            // Preparing after the defaults are set lets the bank loads below pass the manager's
            // ready check.
            TSoundManager.instance.Prepare();
            //预加载声音
            if (AwakeSoundBank == null)
            {
                return;
            }
            for (int i = 0; i < AwakeSoundBank.Length; i++)
            {
                // Main is never loaded as a Scene bank here, which keeps OnDestroy's
                // UnloadBanks(Scene) from unloading it.
                if (!"Main".Equals(AwakeSoundBank[i].name)) 
                {
                    TSoundManager.instance.LoadBank(AwakeSoundBank[i].name, TSoundManager.BankType.Scene);
                }
            }
        }

        void Start()
        {
			
        }

		/// <summary>
		/// 检查是否配置正确
		/// </summary>
		/// <returns><c>true</c>, if relationship was checked, <c>false</c> otherwise.</returns>
		/// <param name="message">Message.</param>
        public bool checkRelationship(out string message)
        {
            // Replaces m_relationship as a side effect, so a failed check leaves a partial
            // dictionary that PlayForKey will then use. Unlike Awake, it stops at the first empty
            // key, null event or duplicate key and names the collection's object in message.
            message = "检查通过";
			//添加key值对应载体
			m_relationship = new Dictionary<string, TSoundObjectCollection.GameObjectForWiseName>();
			TSoundObjectCollection[] cols = gameObject.transform.GetComponentsInChildren<TSoundObjectCollection>();
			foreach (TSoundObjectCollection col in cols)
			{
				foreach (TSoundObjectCollection.GameObjectForWiseName goName in col.relationCollection)
				{
                    if (string.IsNullOrEmpty(goName.key))
                    {
                        message = col.gameObject.name + "上存在 key 为空";
                        return false;
                    }
                    if (goName.eventName == null)
                    {
                        message = col.gameObject.name + "上存在 eventname 为空";
                        return false;
                    }
					if (!m_relationship.ContainsKey(goName.key))
					{
						m_relationship.Add(goName.key, goName);
					}
					else
					{
                        message = col.gameObject.name + "上"+goName.key+"已经存在";
						return false;
					}
				}
			}
            return true;
        }

		void OnDestroy(){
			//卸载预加载的声音
			if (TSoundManager.instance != null) {
				// Only Scene banks are unloaded; Global banks such as Main are left loaded.
				TSoundManager.instance.UnloadBanks (TSoundManager.BankType.Scene);
			}
		}
    }
}
