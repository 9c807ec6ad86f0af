/*
 * Hands its PlayerDeathActions list to PlayerManager whenever any 2D collider enters its trigger
 * area, with no tag check.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ActionPlayerDeathWatch : ActionHost {

    private ActionTrigger trapTrigger;
    private bool hasResetTriggered;

    public ActionHost bossDoor;
    public ActionTrigger dialogueTrigger;
    public bool isInBossFight;
    public ActionHost[] PlayerDeathActions;

    // Use this for initialization
    void Start () {
        trapTrigger = GetComponent<ActionTrigger>();
    }

    public void AddDeathActionsToPlayer()
    {
        Debug.LogWarning("Adding Death Actions...");

        // Every entry repeats the AddDeathAction call for each action; whether repeats are merged
        // depends on PlayerManager.
        foreach (ActionHost ah in PlayerDeathActions)
        {
            PlayerManager.Instance.AddDeathAction(ah);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        AddDeathActionsToPlayer();
    }
}
