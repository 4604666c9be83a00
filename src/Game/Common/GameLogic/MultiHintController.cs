/*
 * Shows several interaction hints at once. Each HintShowData entry names an anchor transform, a
 * hint type and whether the X button is used. When made visible, ShowHint requests one pooled
 * object per entry from the UI's interact hints manager; when hidden, it frees them all.
 */
using Assets.Scripts.Common;
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
    [System.Serializable]
    public class HintShowData
    {
        public Transform hintTrans;
        public InteractHintType hintType;
        public bool useXButton;
    }

    public class MultiHintController : BaseHintController
    {
        public HintShowData[] hintDatas = new HintShowData[0];

        private GameObject[] hintGameObjs;

        void Start()
        {
            if (hintDatas.Length > 0)
            {
                // Stays null for an empty hintDatas; ShowHint checks the same length before using
                // it.
                hintGameObjs = new GameObject[hintDatas.Length];
            }
        }

        protected override bool ShowHint(bool visible)
        {
            if (TUIManager.instance == null)
            {
                return false;
            }

            TInteractHintsManager hintMgr = TUIManager.instance.interactHintsManager;
            if (hintDatas.Length > 0)
            {
                if (visible)
                {
                    for (int cnt = 0; cnt < hintDatas.Length; ++cnt)
                    {
                        hintGameObjs[cnt] = hintMgr.RequestObject(hintDatas[cnt].hintTrans);
                        // useXButton is passed on as 1 or 0.
                        hintMgr.ShowObject(hintGameObjs[cnt], hintDatas[cnt].hintType, hintDatas[cnt].useXButton ? 1 : 0);
                    }
                }
                else
                {
                    for (int cnt = 0; cnt < hintDatas.Length; ++cnt)
                    {
                        hintMgr.FreeObject(hintGameObjs[cnt]);
                        hintGameObjs[cnt] = null;
                    }
                }
            }

            // Reports the requested visibility whenever the UI manager exists, even with no
            // entries.
            return visible;
        }
    }
}
