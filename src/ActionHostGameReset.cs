/*
 * Starts the dialogue held by a VIDE_Assign on the same object when triggered; it does nothing if
 * either the DialogueManager or that component is absent.
 */
using UnityEngine;

public class ActionHostGameReset : ActionHost
{
    //non-inherited properties
    public DialogueManager dialogManager;

    protected override void ReceiveTrigger(bool triggerState)
    {
        Debug.Log("Trigger Reset");
        if (dialogManager)
        {
            VIDE_Assign sequence = GetComponent<VIDE_Assign>();
            if (sequence)
            {
                dialogManager.Begin(sequence);
            }
        }
    }
}
