/*
 * Drives the menu screen: it spins the start button and circle about their local z axes each frame
 * and posts the "Menu" sound at start. When isStartPlay is set and the playable director is
 * paused, it stops the sound and loads the "Attic" scene. OnGameStart instead asks the UI load
 * manager to load "Attic".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using TOSSystem;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.GameLogic {
public class EntranceController : MonoBehaviour {

	public GameObject circle;
	public GameObject startBtn;

	public float circleRotateSpeed = 180f;
	public float startBtnRotateSpeed = 60f;

	public GameObject backgroudPrefab;
	private LoadSceneManager m_LoadSceneManager;
	public PlayableDirector playableDirector;

	public GameObject soundGameObject;

	Vector3 zDir = new Vector3(0, 0, 1);

	private bool isStartPlay;

	private void Awake()
	{
		m_LoadSceneManager = MonoSingleton<LoadSceneManager>.GetInstance();
	}

	// Use this for initialization
	void Start () {
		AkSoundEngine.PostEvent("Menu", soundGameObject);

	}

	// Update is called once per frame
	void Update () {
		if (startBtn != null){
			startBtn.transform.Rotate(zDir * startBtnRotateSpeed * Time.deltaTime, Space.Self);
		}

		if (circle != null) {
			circle.transform.Rotate(zDir * circleRotateSpeed * Time.deltaTime, Space.Self);
		}
		// isStartPlay is cleared before loading, so the scene load is requested only once.
		if (isStartPlay && playableDirector.state == PlayState.Paused)
		{
			Debug.Log("start loading");
			isStartPlay = false;
			AkSoundEngine.PostEvent("Primers_Stop", soundGameObject);
			m_LoadSceneManager.LoadScene("Attic", backgroudPrefab);

		}

	}

	public void OnGameStart() {

		// Asks the UI load manager to load "Attic", passing 3f, without going through the director
		// check in Update.
		TMonoSingleton<TUIManager>.instance.loadManager.LoadNextScene("Attic", 3f);

	}
				
	/// <summary>
	/// Waits the given number of seconds and then posts the event on this object, not on
	/// soundGameObject; it has to be run with StartCoroutine.
	/// </summary>
	public IEnumerator StopSound(string eventName, float delay)
	{
		yield return new WaitForSeconds(delay);
		AkSoundEngine.PostEvent(eventName, gameObject);

	}
}
}
