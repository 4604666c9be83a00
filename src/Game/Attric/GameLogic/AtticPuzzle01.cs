/*
 * Runs a light-path puzzle: the target moves from node to node along weighted routes, stepping
 * only onto nodes whose Light child is switched on. Start records trap node names and builds a
 * name-keyed adjacency list from routeDataList; Move greedily walks it to build the path, then
 * plays a DOTween sequence that sets a PlayMaker segment state before each step and checks for a
 * trap or the pass node after it. Landing on a trap, or starting from an unlit node, puts the
 * lights and the target back to their initial state. The dispatchers in dispatchList are switched
 * off while the target moves and on again once it stops or resets.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Linq;

namespace Assets.Scripts.Game.Attric.GameLogic
{
    public class AtticPuzzle01 : MonoBehaviour
    {
        [System.Serializable]
        public class RouteData
        {
            public GameObject from;
            public GameObject to;
            public int weight;
        }



        /// <summary>
        /// Adjacency list from node name to (neighbour name, weight) pairs; node names must be
        /// unique under parent, since lookups go by name.
        /// </summary>
        Dictionary<string, List<KeyValuePair<string, int>>> m_Data;
        List<string> m_TrapNondeNames;

        public GameObject originNode;
        public GameObject passNode;
        public List<GameObject> trapNodes;
        public GameObject target;
        /// <summary>
        /// Nodes whose Light child is switched on at the start and after every reset.
        /// </summary>
        public List<GameObject> initialStateOnGameOjects;
        public List<RouteData> routeDataList;
        public GameObject parent;
        public PlayMakerFSM segmentPlayMaker;
        public List<Assets.Scripts.Game.Common.GameLogic.PlayMakerDispatch> dispatchList;

        void Start()
        {
            InitialStateOnGameObjects();

            m_TrapNondeNames = new List<string>();
            for (int i = 0; i < trapNodes.Count; i++)
            {
                m_TrapNondeNames.Add(trapNodes[i].name);
                Debug.Log(trapNodes[i].name);
            }

            m_Data = new Dictionary<string, List<KeyValuePair<string, int>>>();
            foreach (var current in routeDataList)
            {
                string from = current.from.name;
                string to = current.to.name;
                int weight = current.weight;
                List<KeyValuePair<string, int>> list;
                if (!m_Data.TryGetValue(from, out list))
                {
                    list = new List<KeyValuePair<string, int>>();
                    m_Data.Add(from, list);
                }
                // Duplicate routes from the same node are all kept.
                m_Data[from].Add(new KeyValuePair<string, int>(to, weight));
            }
        }

        void Switch(bool isActive)
        {
            if(dispatchList!=null)
            {
                foreach(var dispatch in dispatchList)
                {
                   if(dispatch)
                   {
                       dispatch.isActive = isActive;
                   }
                }
            }
        }

        void NextNode(GameObject acurrentNode,ref List<GameObject> list)
        {
            List<KeyValuePair<string, int>> origins;
            if (m_Data.TryGetValue(acurrentNode.name, out origins))
            {
                // Sorts neighbours by ascending weight so the lightest lit neighbour wins; for
                // routes A to B weight 3 and A to C weight 1, C is tried first.
                origins.Sort(delegate (KeyValuePair<string, int> x, KeyValuePair<string, int> y)
                {
                    if (x.Value > y.Value)
                    {
                        return 1;
                    }
                    if (x.Value < y.Value)
                    {
                        return -1;
                    }
                    return 0;
                });
                for (int i = 0; i < origins.Count; i++)
                {
                    string name = origins[i].Key;
                    GameObject nextNode = parent.transform.Find(name).gameObject;
                    // The first lit neighbour is appended and the walk continues from it; if none
                    // is lit, the path ends here.
                    if (nextNode != null && nextNode.GetComponentInChildren(typeof(Light),true).gameObject.activeSelf)
                    {
                        list.Add(nextNode);
                        NextNode(nextNode,ref list);
                        return ;
                    }
                }
            }
        }

        private void PostCallPlayMaker()
        {
            // Trap hit: killing the sequence does not run its OnComplete, so the dispatchers and
            // the step index are reset here instead.
            if (m_TrapNondeNames.Contains(m_CurrentNode.name))
            {
                Debug.Log("DIE IN " + m_CurrentNode.name);
                m_Sequence.Kill();
                InitialStateOnGameObjects();
                Switch(true);
                m_Index = 0;
            }
            else if (passNode != null && passNode.name.Equals(m_CurrentNode.name))
            {
                //通关了。
                Debug.Log("已经通关，请重新开始");
                // Pass node reached: the sequence is paused, so its OnComplete does not run and
                // the dispatchers stay switched off.
                m_Sequence.Pause();
            }
        }


        GameObject m_CurrentNode;
        int m_Index;
        List<GameObject> m_NextNodeList;
        Sequence m_Sequence;
        private void CallPlayMaker()
        {
            // Builds the segment state name from the previous and next node names; with start node
            // N0 and path [N1, N2], step 0 sets "N0-N1" and step 1 sets "N1-N2". m_CurrentNode
            // advances here, before the tween moves there, so PostCallPlayMaker checks the node
            // being entered.
            if (m_Index < m_NextNodeList.Count)
            {
                string nodeName;
                if (m_Index == 0)
                {
                    nodeName = m_CurrentNode.name + "-" + m_NextNodeList[m_Index].name;
                }
                else
                {
                    nodeName = m_NextNodeList[m_Index - 1].name + "-" + m_NextNodeList[m_Index].name;
                }
                if (segmentPlayMaker!=null)
                {
                    Debug.Log(nodeName);
                    segmentPlayMaker.SetState(nodeName);
                }
                m_CurrentNode = m_NextNodeList[m_Index];
            }
            // The index grows even past the path length; it is set back to 0 on completion or on a
            // trap.
            m_Index++;
        }

        public void Move()
        {
            // Dispatchers stay off for the whole move.
            Switch(false);
            // Standing on a node whose light has been switched off counts as a death and resets
            // the puzzle.
            if (m_CurrentNode != null && !m_CurrentNode.GetComponentInChildren(typeof(Light),true).gameObject.activeSelf)
            {
                Debug.Log("DIE IN " + m_CurrentNode.name);
                InitialStateOnGameObjects();
                Switch(true);
                return;
            }

            m_NextNodeList = new List<GameObject>();
            NextNode(m_CurrentNode,ref m_NextNodeList);

            m_Sequence = DOTween.Sequence();

            foreach (GameObject current in m_NextNodeList)
            {
                // Each step is a callback followed by a one-second move to the node, whose
                // OnComplete runs PostCallPlayMaker.
                Tweener t = target.transform.DOMove(current.transform.position, 1f, false);
                m_Sequence.AppendCallback(CallPlayMaker);
                m_Sequence.Append(t.OnComplete(PostCallPlayMaker));
            }
            // Normal end of the path: the dispatchers come back on and the index is reset for the
            // next Move.
            m_Sequence.OnComplete(delegate
            {
                Switch(true);
                m_Index = 0;
            });
        }


        private void InitialStateOnGameObjects()
        {
            m_CurrentNode = originNode;
            // Without includeInactive only lit nodes are found, and all of them are switched off.
            var lightList = parent.GetComponentsInChildren(typeof(Light));
            foreach(var lightObj in lightList)
            {
                lightObj.gameObject.SetActive(false);
            }

            foreach (var go in initialStateOnGameOjects)
            {
                // includeInactive is true here so the lights just switched off are found again.
                var lightObj = go.GetComponentInChildren(typeof(Light),true).gameObject;
                if (lightObj != null)
                {
                    lightObj.SetActive(true);
                }
            }


            if (originNode != null)
            {
                // Puts the target back on the origin node; m_CurrentNode has already been reset to
                // it above.
                this.target.transform.position = originNode.transform.position;
            }
            else
            {
                Debug.LogError("originNode is null");
            }
        }
    }
}
