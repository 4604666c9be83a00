/*
 * Represents one energy piece on a slot. Unfold shows its visual and, for a piece reached from a
 * neighbour, swings it on the hinge for its detectOrder from 0 to 180 degrees over the given time.
 * Fold plays the swing back and then destroys the piece. A centre piece (detectOrder 0) appears at
 * once and is destroyed at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IntermediatePerson : MonoBehaviour
{
    public GameObject controlBall;
    public int detectOrder = 0;
    public int depth = 0;
    public GameObject visual;
    /// <summary>
    /// Hinges indexed by detectOrder - 1, one for each arrival direction 1 to 4.
    /// </summary>
    public GameObject[] axises;

    private Vector3 targetEuler;
    public int xOffset;
    public int yOffset;
    private int fromXOffset;
    private int fromYOffset;

    public void Unfold(float duration)
    {
        visual.SetActive(true);

        switch (detectOrder)
        {
            case 0:
                break;
            case 1:
                // The from offsets are those of the neighbour the piece came from.
                fromXOffset = xOffset + 1;
                fromYOffset = yOffset;
                targetEuler = new Vector3(0, 180, 0);
                break;
            case 2:
                fromXOffset = xOffset - 1;
                fromYOffset = yOffset;
                targetEuler = new Vector3(0, -180, 0);
                break;
            case 3:
                fromXOffset = xOffset;
                fromYOffset = yOffset + 1;
                targetEuler = new Vector3(180, 0, 0);
                break;
            case 4:
                fromXOffset = xOffset;
                fromYOffset = yOffset - 1;
                targetEuler = new Vector3(-180, 0, 0);
                break;
        }

        if (detectOrder > 0)
        {
            // The starting face follows the parity of the source offsets: an odd fromYOffset turns
            // 180 about x, and an odd fromXOffset turns 180 about y. A negative odd offset gives
            // -1 and so -180, the same orientation.
            visual.transform.localEulerAngles = new Vector3(180 * (fromYOffset % 2), 180 * (fromXOffset % 2), 0);
            StartCoroutine(Unfolding(duration));
        }
    }

    IEnumerator Unfolding(float duration)
    {
        // Reparenting lets the hinge rotation carry the visual.
        visual.transform.SetParent(axises[detectOrder - 1].transform);

        float t = 0;

        while (t < duration)
        {
            t += Time.deltaTime;

            axises[detectOrder - 1].transform.localEulerAngles = new Vector3(Mathf.SmoothStep(0, targetEuler.x, t / duration), Mathf.SmoothStep(0, targetEuler.y, t / duration), 0);

            yield return null;
        }

        // Snaps to the exact end angle, because t can overshoot duration.
        axises[detectOrder - 1].transform.localEulerAngles = targetEuler;
    }

    public void Fold(float duration)
    {
        if (detectOrder > 0)
        {
            StartCoroutine(Folding(duration));
        }
        else
        {
            Destroy(gameObject);
        }
    }

    IEnumerator Folding(float duration)
    {
        float leftTime = duration;
        float t = 1;

        while (t > 0)
        {
            leftTime -= Time.deltaTime;
            t = leftTime / duration;

            // Mathf.SmoothStep clamps t, so the last frame with t below 0 lands on angle 0.
            axises[detectOrder - 1].transform.localEulerAngles = new Vector3(Mathf.SmoothStep(0, targetEuler.x, t), Mathf.SmoothStep(0, targetEuler.y, t), 0);

            yield return null;
        }

        Destroy(gameObject);
    }
}
