/*
 * Base class that raises OnEnterTrigger and OnExitTrigger for one tracked player. Each frame it
 * tests the player's position against this object's BoxCollider. A player is tracked between
 * OpenTrigger and CloseTrigger. Switching to another player, closing, or disabling the trigger
 * while a player is tracked calls OnExitTrigger. Once the player is inside, the box is widened by
 * triggerThreshold so small moves at the edge do not flip the state back and forth.
 */
using UnityEngine;
using Assets.Scripts.Game.Common.GameLogic;

/// <summary>
/// 各種トリガー動作基底クラス
/// </summary>
public class TriggerController : MonoBehaviour
{
    /// <summary>
    /// Extra margin in world units, added on each side only while the player is inside. With 0.05,
    /// leaving needs the player 0.05 past the edge.
    /// </summary>
    public float triggerThreshold = 0.05f; // 操作難易度の調整のため.

    protected PlayerMoveController triggerPlayer;
    protected bool inTrigger = false;
    private BoxCollider triggerCollider;
    private bool enableTrigger = true;

    protected virtual void Awake()
    {
        triggerCollider = GetComponent<BoxCollider>();
    }

    protected virtual void OnEnable()
    {
        EnableTrigger(true);
    }

    protected virtual void OnDisable()
    {
        EnableTrigger(false);
    }

    protected virtual void Update()
    {
        if (enableTrigger && (triggerPlayer != null))
        {
            // Entering needs the exact box, while leaving needs the player to go triggerThreshold
            // beyond it.
            bool curInTrigger = CheckPointInBox(triggerPlayer.transform.position, triggerCollider, inTrigger ? triggerThreshold : 0.0f);
            if (curInTrigger != inTrigger)
            {
                if (curInTrigger)
                {
                    OnEnterTrigger();
                }
                else
                {
                    OnExitTrigger();
                }

                // Updated after the callback, so an override still sees the previous inTrigger
                // value.
                inTrigger = curInTrigger;
            }
        }
    }

    /// <summary>
    /// Tests only the horizontal footprint, since the point's height is set to the box centre's
    /// height. A quick world-bounds check comes first. Projections onto the box's right and forward
    /// axes then handle rotated boxes. Example: with size.x 2 and threshold 0.05, |projToX| may be
    /// up to 1.05.
    /// </summary>
    bool CheckPointInBox(Vector3 point, BoxCollider boxCol, float distThreashold)
    {
        Vector3 boxCenter = boxCol.transform.TransformPoint(boxCol.center);
        point.y = boxCenter.y;

        // 点がバウンディングボックス内にあるか？
        Bounds bounds = boxCol.bounds;
        bounds.Expand(distThreashold * 2.0f);
        if (!bounds.Contains(point))
        {
            return false;
        }

        Vector3 direction = point - boxCenter;
        direction.y = 0.0f;

        // ボックスの幅(x軸上)へのプロジェクションが、ボックスの大きさの半分よりも小さいかを確かめる
        float projToX = Mathf.Abs(Vector3.Dot(direction, boxCol.transform.right));
        if (projToX > boxCol.size.x * 0.5f + distThreashold)
        {
            return false;
        }

        // 似たり寄ったりな方法を用いて、ボックスの奥行き(z軸上)へのプロジェクションを確かめる
        float projToZ = Mathf.Abs(Vector3.Dot(direction, boxCol.transform.forward));
        if (projToZ > boxCol.size.z * 0.5f + distThreashold)
        {
            return false;
        }

        return true;
    }

    public void OpenTrigger(PlayerMoveController player)
    {
        if ((triggerPlayer != null) && (triggerPlayer != player))
        {
            OnExitTrigger();
        }
        triggerPlayer = player;
        // inTrigger is reset so the next Update fires OnEnterTrigger if the new player is already
        // inside.
        inTrigger = false;
    }

    public void CloseTrigger(PlayerMoveController player)
    {
        if (triggerPlayer == player)
        {
            OnExitTrigger();
            triggerPlayer = null;
            inTrigger = false;
        }
    }

    public void EnableTrigger(bool enable)
    {
        // A call with the current value does nothing, so repeated disables cannot fire
        // OnExitTrigger twice.
        if (enableTrigger != enable)
        {
            if (!enable)// 入れない時
            {
                if (triggerPlayer != null)
                {
                    OnExitTrigger();
                }
                inTrigger = false;
            }

            enableTrigger = enable;
        }
    }

    protected virtual void OnEnterTrigger()
    {

    }

    protected virtual void OnExitTrigger()
    {

    }
}
