/*
 * When triggered, reactivates hostTrigger's GameObject if it is inactive and then calls
 * ResetTrigger so the trigger can fire again.
 */
using UnityEngine;

public class ActionTriggerReset : ActionHost {

    public ActionTrigger hostTrigger;

    protected override void ReceiveTrigger(bool triggerState)
    {
        if (hostTrigger && !hostTrigger.gameObject.activeInHierarchy)
        {
            hostTrigger.gameObject.SetActive(true);
        }
        if (hostTrigger)
        {
            hostTrigger.ResetTrigger();
        }
    }
}
