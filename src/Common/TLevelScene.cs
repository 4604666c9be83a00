/*
 * Pause menu with resume, settings and back-to-home rows. Start labels two rows for the current
 * language: language 1 gets the alternative labels, and any other value gets the English ones.
 * TriggerAction handles each row by name.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
	public class TLevelScene : TLevel
	{
		GameObject m_ChildMenu;
		GameObject m_TopMenu;
		void Start()
		{
			base.Start();
			// Start must run before the settings row is triggered, because the settings page is
			// created under this menu.
			m_TopMenu = TMonoSingleton<TUIManager>.instance.menuManager.menu;

			if (TMonoSingleton<TUIManager>.instance.SystemLanguage == 1)
			{
				transform.Find("Resume").GetComponent<UnityEngine.UI.Text>().text = "返回游戏";
				transform.Find("BackToHome").GetComponent<UnityEngine.UI.Text>().text = "返回主界面";
			}
			else
			{
				transform.Find("Resume").GetComponent<UnityEngine.UI.Text>().text = "Resume";
				transform.Find("BackToHome").GetComponent<UnityEngine.UI.Text>().text = "Back To Home";
			}
		}

		protected override void TriggerAction (string parentName, string aname)
		{
			Debug.Log("trigger:"+parentName+","+aname);
			//返回游戏
			if(aname == "Resume")
			{
				TMonoSingleton<TUIManager>.instance.menuManager.menuEnabled = false;
				TPrefabSingleton<TInputManager>.instance.uiOperateMode = false;
			}
			else if(aname == "MenuItem3")//设置菜单
			{
				// Unity's object check treats a destroyed instance as missing, so the prefab is
				// loaded and created again in that case; otherwise the existing page is just
				// shown.
				if (!m_ChildMenu)
				{
					var menu = Resources.Load("Common/LevelSettings") as GameObject;
					m_ChildMenu = Instantiate(menu, m_TopMenu.transform);
					m_ChildMenu.name = "LevelSettings";
				}
				else
				{
					m_ChildMenu.SetActive(true);
				}
				gameObject.SetActive(false);
			}
			else if (aname == "BackToHome")
			{
				Debug.Log("back to home");
				// Leaves the game by loading the "Entrance" scene, passing 3f and an empty string.
				TMonoSingleton<TUIManager>.instance.loadManager.LoadNextScene("Entrance", 3f, string.Empty, false);
			}
		}
	}
}
