/*
 * Shows a save notice. On activation it sets the text for the current language, then a coroutine
 * pulses the image in and out for about five seconds and fades the text and image out over about
 * two. It then asks the load manager to fade in and shows the entrance menu.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Assets.Scripts.Common
{
	public class TLevelSave : TLevel
	{
		public Image image;
		public Text text;

		/// <summary>
		/// Elapsed time shared by both phases of the coroutine. It is reset to 0 after each phase,
		/// so the next activation starts from zero.
		/// </summary>
		private float m_TotalTime = 0;

		//当前是淡入状态还是淡出状态
		private bool m_Fadein = true;
		//淡入淡出的速度
		private float fadeSpeed = 1;
		//淡入淡出持续的时间
		private float maintainTime = 5;
		//提醒淡出时间
		private float fadeoutTime = 2;

		public override void  SetLevelActive (bool isActive, bool  isFirst)
		{
				if (isActive)
				{
						gameObject.SetActive(true);
						text.text = TInternationalization.SaveAlert[TMonoSingleton<TUIManager>.instance.SystemLanguage];
						text.font = TMonoSingleton<TUIManager>.instance.menuManager.GetFont(TMonoSingleton<TUIManager>.instance.SystemLanguage);
						//显示5s淡入淡出动画
						StartCoroutine(SetUnActiveCoroutine());
				}
				else{
						gameObject.SetActive(false);
				}
		}

		IEnumerator SetUnActiveCoroutine()
		{
			//文字颜色
			Color textColor = Color.white;
			//图片颜色
			Color imageColor = new Color(1, 1, 1, 0);

			text.color = Color.white;
			//把初始颜色设置为无色
			image.color = imageColor;
			//设置成可见
			image.enabled = true;

			yield return null;
				
			// At fadeSpeed 1, alpha takes about one second each way. Over five seconds that runs
			// up, down, up, down, up, ending near full. m_Fadein is a field, so it carries over to
			// the next activation.
			while (m_TotalTime < maintainTime)
			{
				m_TotalTime += Time.deltaTime;

				//淡入,开始无色
				if (m_Fadein)
				{
					//增加不透明度
					imageColor.a += fadeSpeed * Time.deltaTime;

					//颜色达到或超过最大值时，切换为淡出状态
					if (imageColor.a >= 1)
					{
						imageColor.a = 1;
						m_Fadein = false;
					}
				}
				else//淡出
				{
					//减少不透明度
					imageColor.a -= fadeSpeed * Time.deltaTime;

					//颜色达到或小于最小值时，切换到淡入状态
					if (imageColor.a <= 0)
					{
						imageColor.a = 0;
						m_Fadein = true;
					}
				}

				image.color = imageColor;

				yield return null;
			}

			m_TotalTime = 0;

			textColor = new Color(1, 1, 1, 1);
			imageColor = new Color(1, 1, 1, 1);

			text.color = Color.white;
			image.color = Color.white;

			//逐渐消失时间
			while (m_TotalTime < fadeoutTime)
			{
				m_TotalTime += Time.deltaTime;

				textColor.a -= fadeSpeed * Time.deltaTime;
				if (textColor.a <= 0)
				{
						textColor.a = 0;
				}
				text.color = textColor;

				imageColor.a -= fadeSpeed * Time.deltaTime;
				if (imageColor.a <= 0)
				{
					imageColor.a = 0;
				}
				image.color = imageColor;
				
				yield return null;
			}

			m_TotalTime = 0;

			TMonoSingleton<TUIManager>.instance.loadManager.FadeIn ();
			TMonoSingleton<TUIManager>.instance.menuManager.SetLevelEntranceActive (true, true);
		}
	}
}
