/*
 * Area trigger that calls ActionManager.TriggerAction for each target when a qualifying 2D
 * collider enters or has stayed for TriggerDelay seconds, and for pressure triggers again on exit.
 * Dead players and PlayerWeapon colliders are ignored. When RequiredObject is set, only that
 * object's non-trigger collider fires it. Setting IsTriggered flashes the parent renderer and
 * disables the collider unless IsAlwaysActive, so a one-shot trigger stays spent until
 * ResetTrigger re-enables it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActionTrigger : MonoBehaviour
{
    public ActionHost[] ActionTargets;
    public GameObject RequiredObject;

    //time the trigger area must be occupied before it fires
    public float TriggerDelay;

    public bool IsBossTrigger;
    public bool IsPressureTrigger;
    public bool IsAlwaysActive;

    private Renderer renderer;
    private bool isTriggered;
    public bool FlashWhenHit = true;

    private Collider2D collider2D;
    /// <summary>
    /// Looked up on first use and cached.
    /// </summary>
    public Collider2D Collider2D
    {
        get
        {
            if (collider2D == null)
            {
                collider2D = GetComponent<Collider2D>();
            }
            return collider2D;
        }
    }

    private float triggerStayTime;

    public bool IsTriggered
    {
        get { return isTriggered; }
        // Only setting true disables the collider; setting false leaves it as it is, which is why
        // ResetTrigger enables it explicitly.
        set
        {
            isTriggered = value;
            if (isTriggered && FlashWhenHit)
            {
                this.StartCoroutine(Flasher());
            }
            if(Collider2D != null && !IsAlwaysActive && value)
            {
                Collider2D.enabled = !value;
            }
        }
    }

    // Use this for initialization
    void Start ()
    {
        // The flashing renderer comes from the parent, so the trigger must sit under a parent
        // transform; a parent without a Renderer just skips the flash.
        renderer = transform.parent.GetComponent<Renderer>();
    }
    
    /// <summary>
    /// Fires regardless of RequiredObject, delay or the current IsTriggered state; ActionTargets
    /// must be assigned.
    /// </summary>
    public void FireTrigger()
    {
        foreach (ActionHost ah in ActionTargets)
        {
            ActionManager.TriggerAction(ah);
        }
        IsTriggered = true;
        //Break Trigger Area for interactable trigger
    }

    public void ResetTrigger()
    {
        Debug.Log("Reset ActionTrigger " + name);
        IsTriggered = false;
        Collider2D.enabled = true;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        Debug.Log("ActionTrigger: " + col.name + " Entered Trigger Area");
        // The stay timer restarts on every entry, before the filters below, so even an ignored
        // collider entering resets it.
        triggerStayTime = 0;
        if ((col.tag == "Player" && PlayerManager.Instance.isDead) || col.tag == "PlayerWeapon") { return; }

        if (!IsTriggered)
        {
            if (IsBossTrigger)
            {
                // Set on any accepted entry while untriggered, even when RequiredObject or a delay
                // then keeps the targets from firing.
                PlayerManager.Instance.IsInBossFight = true;
            }
            if (ActionTargets != null && TriggerDelay == 0)
            {
                // With RequiredObject set, only its non-trigger collider fires and other colliders
                // do nothing; with it unset, any accepted collider fires.
                if (RequiredObject != null && col.gameObject == RequiredObject && !col.isTrigger)
                {
                    foreach (ActionHost ah in ActionTargets)
                    {
                        ActionManager.TriggerAction(ah);
                    }
                    IsTriggered = true;
                }
                else if(RequiredObject == null)
                {
                    foreach (ActionHost ah in ActionTargets)
                    {
                        ActionManager.TriggerAction(ah);
                    }
                    IsTriggered = true;
                }
            }
        }
    }
    void OnTriggerStay2D(Collider2D col)
    {
        if ((col.tag == "Player" && PlayerManager.Instance.isDead) || col.tag == "PlayerWeapon") { return; }

        if (!IsTriggered && TriggerDelay > 0)
        {
            // Example: with TriggerDelay 2 the targets fire once about two seconds of stay have
            // accumulated; the time is shared rather than kept per collider, and only an entry
            // resets it.
            triggerStayTime += Time.deltaTime;
            if (ActionTargets != null)
            {
                if (triggerStayTime >= TriggerDelay)
                {
                    if (RequiredObject != null && col.gameObject == RequiredObject && !col.isTrigger)
                    {
                        foreach (ActionHost ah in ActionTargets)
                        {
                            ActionManager.TriggerAction(ah);
                        }
                        IsTriggered = true;
                    }
                    else if (RequiredObject == null)
                    {
                        foreach (ActionHost ah in ActionTargets)
                        {
                            ActionManager.TriggerAction(ah);
                        }
                        IsTriggered = true;
                    }
                }
            }
        }
    }
    void OnTriggerExit2D(Collider2D col)
    {
        if ((col.tag == "Player" && PlayerManager.Instance.isDead) || col.tag == "PlayerWeapon") { return; }

        // Only pressure triggers with no delay react on exit: the targets are triggered a second
        // time and IsTriggered is cleared, which does not re-enable the collider.
        if (IsPressureTrigger && ActionTargets != null)
        {
            if (TriggerDelay == 0)
            {
                if (RequiredObject != null && col.gameObject == RequiredObject && !col.isTrigger)
                {
                    foreach (ActionHost ah in ActionTargets)
                    {
                        ActionManager.TriggerAction(ah);
                    }
                    IsTriggered = false;
                }
                else if (RequiredObject == null)
                {
                    foreach (ActionHost ah in ActionTargets)
                    {
                        ActionManager.TriggerAction(ah);
                    }
                    IsTriggered = false;
                }
            }
        }
    }

    IEnumerator Flasher()
    {
        if (renderer)
        {
            float elapsedTime = 0;
            float time = 0.5f;
            while (elapsedTime < time)
            {
                // PingPong over Time.time * 5 swings the colour from white to red and back every
                // 0.4 seconds during the 0.5 second flash; afterwards the colour is reset to
                // white.
                renderer.material.color = Color.Lerp(Color.white, Color.red, Mathf.PingPong(Time.time * 5, 1.0f));
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            renderer.material.color = Color.white;
        }
    }
}
