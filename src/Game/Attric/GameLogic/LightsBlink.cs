/*
 * Animates the shader value _Change_Color on a set of light meshes in one of three styles chosen
 * through lightsStyle. Awake gathers the lights from two groups of path roots. Blinking starts one
 * looping pulse per light, staggered along the lists; breathing starts all pulses together; the
 * steady style stops every coroutine and fixes the value at 1. Each pulse runs as its own
 * coroutine on this component, so StopAllCoroutines ends them all at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Assets.Scripts.Game.Attric.GameLogic
{
    public class LightsBlink : MonoBehaviour
    {
        public GameObject[] pathGroup1;
        public GameObject[] pathGroup2;

        public float smallDuration;
        public float life;
        public float restTime;

        public float breathLife;
        public float breathRestTime;

        /// <summary>
        /// Filled once in Awake; the order of each list sets the order in which the wave reaches
        /// the lights.
        /// </summary>
        private List<GameObject> lightList1;
        private List<GameObject> lightList2;

        /// <summary>
        /// Starts at -1, a value that selects no style.
        /// </summary>
        private int style = -1;

        /// <summary>
        /// Ramps the value up and then down over life seconds, rests for restTime, and repeats
        /// forever. With life 2 the value climbs from 0 to about 1 during the first second and
        /// falls back toward 0 during the next.
        /// </summary>
        IEnumerator BornAndDie(Material mat)
        {
            while (true)
            {
                float t = 0.0f;
                while (t < life * 0.5f)
                {
                    t += Time.deltaTime;
                    mat.SetFloat("_Change_Color", (t / life) * 2.0f);
                    yield return null;
                }

                while (t < life)
                {
                    t += Time.deltaTime;
                    mat.SetFloat("_Change_Color", 2.0f - (t / life) * 2.0f);
                    yield return null;
                }

                yield return new WaitForSeconds(restTime);
            }
        }

        /// <summary>
        /// Starts the lights one by one, smallDuration apart, first group 1 and then group 2. With
        /// smallDuration 0.1 and ten lights in group 1, the first light of group 2 starts one
        /// second after the first light of group 1. Each pulse keeps running after this coroutine
        /// ends.
        /// </summary>
        IEnumerator WaveBlinking()
        {
            for (int i = 0; i < lightList1.Count; ++i)
            {
                StartCoroutine(BornAndDie((lightList1[i].GetComponent<MeshRenderer>()).material));
                yield return new WaitForSeconds(smallDuration);
            }

            for (int i = 0; i < lightList2.Count; ++i)
            {
                StartCoroutine(BornAndDie((lightList2[i].GetComponent<MeshRenderer>()).material));
                yield return new WaitForSeconds(smallDuration);
            }
        }

        private void Awake()
        {
            lightList1 = new List<GameObject>();
            for (int i = 0; i < pathGroup1.Length; ++i)
            {
                for (int j = 0; j < pathGroup1[i].transform.childCount; ++j)
                {
                    // Takes the first child of each child of a path root, so every path child
                    // needs at least one child of its own.
                    lightList1.Add(pathGroup1[i].transform.GetChild(j).GetChild(0).gameObject);
                }
            }

            lightList2 = new List<GameObject>();
            for (int i = 0; i < pathGroup2.Length; ++i)
            {
                for (int j = 0; j < pathGroup2[i].transform.childCount; ++j)
                {
                    lightList2.Add(pathGroup2[i].transform.GetChild(j).GetChild(0).gameObject);
                }
            }
        }

        private void StartBlink()
        {
            StartCoroutine(WaveBlinking());
        }

        IEnumerator Breathing(Material mat)
        {
            while (true)
            {
                float t = 0.0f;
                while (t < breathLife * 0.5f)
                {
                    t += Time.deltaTime;
                    mat.SetFloat("_Change_Color", (t / breathLife) * 2.0f);
                    yield return null;
                }

                while (t < breathLife)
                {
                    t += Time.deltaTime;
                    mat.SetFloat("_Change_Color", 2.0f - (t / breathLife) * 2.0f);
                    yield return null;
                }

                yield return new WaitForSeconds(breathRestTime);
            }
        }

        private void StartBreath()
        {
            // Ends any running wave or breath so the old pulses do not keep writing to the same
            // materials.
            StopAllCoroutines();

            for (int i = 0; i < lightList1.Count; ++i)
            {
                StartCoroutine(Breathing((lightList1[i].GetComponent<MeshRenderer>()).material));
            }

            for (int i = 0; i < lightList2.Count; ++i)
            {
                StartCoroutine(Breathing((lightList2[i].GetComponent<MeshRenderer>()).material));
            }
        }

        private void AllShine()
        {
            StopAllCoroutines();

            for (int i = 0; i < lightList1.Count; ++i)
            {
                Material mat = (lightList1[i].GetComponent<MeshRenderer>()).material;

                mat.SetFloat("_Change_Color", 1.0f);
            }

            for (int i = 0; i < lightList2.Count; ++i)
            {
                Material mat = (lightList2[i].GetComponent<MeshRenderer>()).material;

                mat.SetFloat("_Change_Color", 1.0f);
            }
        }

        /// <summary>
        /// Values other than 0, 1 and 2 are stored but change nothing that is already running.
        /// </summary>
        public int lightsStyle
        {
            get { return style; }
            set 
            { 
                style = value;

                if(value == 0)
                {
                    StartBlink();
                }
                else if(value == 1)
                {
                    StartBreath();
                }
                else if(value == 2)
                {
                    AllShine();
                }
            }
        }
    }
}
