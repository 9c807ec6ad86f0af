/*
 * Base for interactable objects: it adds itself to ActionManager while a Player-tagged collider is
 * inside its 2D trigger, and for MoveBlock targets runs a grab-and-push interaction. A press made
 * while facing the block toggles ActionManager's IsHoldingBlock and turns player input off. A
 * coroutine then times W/A/S/D along the facing axis. After one second of a held key, a second
 * coroutine slides block and player one unit, unless a raycast hits the Obstacle layer. Subclasses
 * override ReceiveTrigger and ResetAction for their own responses.
 */
using UnityEngine;
using System;
using System.Collections;

public class ActionHost : MonoBehaviour, IEquatable<ActionHost> {

    private enum MoveBlockDirection { MoveUp, MoveDown, MoveLeft, MoveRight }
    private enum HoldDirection { None, FacingUp, FacingDown, FacingLeft, FacingRight }

    /// <summary>
    /// Set to this component in Start; Equals compares hosts by the GameObject behind it.
    /// </summary>
    public Component TargetHost;
    public ActionManager.ActionType TargetAction;

    private bool isHolding;
    /// <summary>
    /// Seconds each direction key has been held during the current grab; cleared when no key is
    /// down or when a push starts.
    /// </summary>
    private float upPushTime;
    private float downPushTime;
    private float leftPushTime;
    private float rightPushTime;
    /// <summary>
    /// Kept across grabs: InteractWithBlock overwrites it only when the player's forward passes one
    /// of the axis thresholds, and PushBlock reads it to tell a pull from a push.
    /// </summary>
    private HoldDirection holdDirection = HoldDirection.None;

    // Use this for initialization
    void Start ()
    {
        TargetHost = this;
    }

    public bool Equals(ActionHost other)
    {
        // Two hosts are equal when their TargetHost components sit on the same GameObject, even if
        // they are different components.
        return TargetHost.gameObject == other.TargetHost.gameObject;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if(col.tag == "Player")
        {
            ActionManager.AddAction(this);
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            ActionManager.RemoveAction(this);
        }
    }

    /// <summary>
    /// Dispatches on TargetAction; of the listed types only MoveBlock does any work here.
    /// </summary>
    void UseAction(bool isPressed)
    {
        switch (TargetAction)
        {
            case ActionManager.ActionType.MoveBlock:
                InteractWithBlock(isPressed);
                break;
            case ActionManager.ActionType.LightCandel:
                break;
            case ActionManager.ActionType.OpenChest:
                break;
            case ActionManager.ActionType.PickupLoot:
                break;
            case ActionManager.ActionType.InteractWithNPC:
                break;
            case ActionManager.ActionType.ToggleSwitch:
                break;
        }
    }
    protected virtual void ReceiveTrigger(bool triggerState)
    {
        Debug.Log("ActionHost: Received Trigger Message!");
        switch (TargetAction)
        {
            case ActionManager.ActionType.PickupLoot:
                break;
            case ActionManager.ActionType.ToggleSwitch:
                break;
        }
    }
    public virtual void ResetAction()
    {
    }
    void InteractWithBlock(bool isPressed)
    {
        Vector3 targetCenter = TargetHost.GetComponent<Collider>().bounds.center;
        Vector3 playerToTarget = (targetCenter - PlayerManager.Instance.transform.position).normalized;
        // Both vectors are unit length, so the dot product is the cosine of the angle between the
        // player's facing and the direction to the block; 0.5 or more means within 60 degrees.
        float forwardness = Vector3.Dot(playerToTarget, PlayerManager.Instance.transform.forward);
        Debug.Log("InteractWithBlock():TEST-UseAction-> " + TargetHost.name + " " + (isPressed ? "(down)" : "(up)") + " facing[" + forwardness + "]");

        //if pressing down, and player is facing toward the target
        if (forwardness >= 0.5f && isPressed)
        {
            // Each qualifying press flips the hold, so a second press while facing the block
            // releases it; player input is switched off when the hold starts and back on when it
            // ends.
            ActionManager.Instance.IsHoldingBlock = !ActionManager.Instance.IsHoldingBlock;
            PlayerManager.Instance.IsInputEnabled = !ActionManager.Instance.IsHoldingBlock;
            Debug.Log("InteractWithBlock():SUCCESS-UseAction-> " + TargetHost.name + " " + (isPressed ? "(down)" : "(up)") + " facing[" + forwardness +
                "] IsHoldingBlock[" + ActionManager.Instance.IsHoldingBlock + "] IsPlayerControlsEnabled[" + PlayerManager.Instance.IsInputEnabled + "] PlayerForward[" + PlayerManager.Instance.transform.forward + "]");

            if (ActionManager.Instance.IsHoldingBlock)
            {
                // The checks run in order, so a later match wins. With a diagonal facing such as
                // (0.7, 0, 0.7) none pass and the previous holdDirection is reused; that is None
                // on the first grab, which makes HoldingBlock exit at once.
                if(PlayerManager.Instance.transform.forward.x >= 0.8f) { holdDirection = HoldDirection.FacingRight; }
                if (PlayerManager.Instance.transform.forward.x <= -0.8f) { holdDirection = HoldDirection.FacingLeft; }
                if (PlayerManager.Instance.transform.forward.z >= 0.8f) { holdDirection = HoldDirection.FacingUp; }
                if (PlayerManager.Instance.transform.forward.z <= -0.8f) { holdDirection = HoldDirection.FacingDown; }
                
                // Started on ActionManager, so the coroutine is tied to that component rather than
                // to this host.
                ActionManager.Instance.StartCoroutine(HoldingBlock(holdDirection));
            }
        }
    }
    IEnumerator HoldingBlock(HoldDirection direction)
    {
        Debug.Log("HoldingBlock(): Hold Direction[" + direction + "]");

        upPushTime = 0;
        downPushTime = 0;
        leftPushTime = 0;
        rightPushTime = 0;

        // Runs once per frame until the hold is released. Only keys along the facing axis add
        // time: W/S when facing up or down, A/D when facing left or right.
        while (ActionManager.Instance.IsHoldingBlock && direction != HoldDirection.None)
        {
            bool upKey = Input.GetKey(KeyCode.W);
            bool downKey = Input.GetKey(KeyCode.S);
            bool leftKey = Input.GetKey(KeyCode.A);
            bool rightKey = Input.GetKey(KeyCode.D);

            switch (direction)
            {
                case HoldDirection.None:
                    break;
                case HoldDirection.FacingUp:
                case HoldDirection.FacingDown:
                    if(upKey) { upPushTime += Time.deltaTime; }
                    if (downKey) { downPushTime += Time.deltaTime; }
                    break;
                case HoldDirection.FacingLeft:
                case HoldDirection.FacingRight:
                    if (leftKey) { leftPushTime += Time.deltaTime; }
                    if (rightKey) { rightPushTime += Time.deltaTime; }
                    break;
            }

            // Any of the four keys counts here, so holding a cross-axis key keeps the accumulated
            // times instead of clearing them.
            if (!upKey && !downKey && !leftKey && !rightKey)
            {
                upPushTime = downPushTime = leftPushTime = rightPushTime = 0;
            }

            // Example: holding W while facing up for about one second of frames reaches 1.0 and
            // starts one forward push; all timers then reset, so keeping W down pushes again
            // roughly every second.
            if(upPushTime >= 1.0f)
            {
                ActionManager.Instance.StartCoroutine(PushBlock(Vector3.forward));
                upPushTime = downPushTime = leftPushTime = rightPushTime = 0;
            }
            if (downPushTime >= 1.0f)
            {
                ActionManager.Instance.StartCoroutine(PushBlock(Vector3.back));
                upPushTime = downPushTime = leftPushTime = rightPushTime = 0;
            }
            if (leftPushTime >= 1.0f)
            {
                ActionManager.Instance.StartCoroutine(PushBlock(Vector3.left));
                upPushTime = downPushTime = leftPushTime = rightPushTime = 0;
            }
            if (rightPushTime >= 1.0f)
            {
                ActionManager.Instance.StartCoroutine(PushBlock(Vector3.right));
                upPushTime = downPushTime = leftPushTime = rightPushTime = 0;
            }

            yield return null;
        }

        yield return null;
    }
    IEnumerator PushBlock(Vector3 direction)
    {
        //start
        Transform blockTransform = this.gameObject.transform;
        Vector3 blockStartPos = blockTransform.position;
        // Movement is one unit in the XZ plane; the Y of the direction is dropped for both block
        // and player.
        Vector3 blockTargetPos = blockStartPos + new Vector3(direction.x, 0, direction.z);
        Vector3 playerStartPos = PlayerManager.Instance.transform.position;
        Vector3 playerTargetPos = playerStartPos + new Vector3(direction.x, 0, direction.z);
        float totalMoveTime = 1.0f;
        float elapsedTime = 0;
        //end

        float rayCheckDistance = 1.0f;

        //if direction is blockeddirection, checkRange is 2
        if((holdDirection == HoldDirection.FacingUp && direction == Vector3.back) ||
            (holdDirection == HoldDirection.FacingDown && direction == Vector3.forward) ||
            (holdDirection == HoldDirection.FacingLeft && direction == Vector3.right) ||
            (holdDirection == HoldDirection.FacingRight && direction == Vector3.left))
        {
            // Pulling, moving opposite to the facing, puts the player between the block and its
            // destination; the doubled distance also covers the unit the player moves into.
            rayCheckDistance = 2.0f;
        }

        Debug.Log("Moving Block: from:" + blockStartPos + " to:" + blockTargetPos);

        Debug.DrawRay(blockTransform.GetComponent<Collider>().bounds.center, new Vector3(direction.x, 0, direction.z) * rayCheckDistance, Color.red, 20.0f);

        RaycastHit hit;

        //Test if an obstacle is blocking the movement
        if (!Physics.Raycast(blockTransform.GetComponent<Collider>().bounds.center, new Vector3(direction.x, 0, direction.z), out hit, rayCheckDistance, (1 << LayerMask.NameToLayer("Obstacle"))))
        {
            Debug.Log("Nothing blocked moving of block");
            // The raycast above only hits colliders on the Obstacle layer, so only those stop a
            // move; IsMovingBlock stays true for the whole slide.
            ActionManager.Instance.IsMovingBlock = true;
            while (elapsedTime < totalMoveTime)
            {
                elapsedTime += Time.deltaTime;
                // On the last frame the ratio can pass 1, but Vector3.Lerp clamps it, so block and
                // player end exactly on their targets.
                blockTransform.position = Vector3.Lerp(blockStartPos, blockTargetPos, elapsedTime / totalMoveTime);
                PlayerManager.Instance.transform.position = Vector3.Lerp(playerStartPos, playerTargetPos, elapsedTime / totalMoveTime);
                yield return null;
            }
            ActionManager.Instance.IsMovingBlock = false;
        }
        else
        {
            Debug.Log(hit.transform.gameObject.name + " blocked moving of block");
            yield return null;
        }
    }

    void OpenChest()
    {
    }

    void PickupLoot()
    {
    }

    void ToggleSwitch()
    {
    }
}
