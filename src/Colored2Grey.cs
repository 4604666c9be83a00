/*
 * Sweeps the "_MoverX" float on the material of every MeshRenderer under parentNode from 20 down
 * to -20, advancing each frame, and then deactivates its own GameObject. The sweep lasts about
 * 1/speed seconds, so a speed of 0.5 takes roughly 2 seconds.
 */
using UnityEngine;
using System.Collections;

public class Colored2Grey : MonoBehaviour {

    public float speed;
    public GameObject parentNode;

    MeshRenderer[] mrArr;

    float start = 20f;
    float end = -20f;

    void OnEnable()
    {
        // The renderer list is rebuilt on every enable, so children added while the object was
        // inactive are included.
        mrArr = parentNode.GetComponentsInChildren<MeshRenderer>();
        StartCoroutine(StartEffect());
    }

    IEnumerator StartEffect()
    {
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime * speed;

            for(int i = 0; i < mrArr.Length; i++)
            {
                mrArr[i].material.SetFloat("_MoverX", Mathf.Lerp(start, end, t));
                
            }

            yield return new WaitForEndOfFrame();
        }

        this.gameObject.SetActive(false);
    }
}
