/*
 * Keeps a static list of interactable action hosts and routes the E key to whichever host is first
 * in that list. Hosts join and leave the list through AddAction, RemoveAction and
 * ChangeCurrentAction. While more than one is listed, the SortActionDistances coroutine re-sorts
 * the list every frame and sends EnableAction to any new leader. UseActionButton then forwards
 * presses to that leader. Awake must have run before a static method reaches Instance, because
 * that is where the coroutine is started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class ActionManager: MonoBehaviour
{
    private static ActionManager instance;

	public enum ActionType
	{
		Default,
		InteractWithNPC,
		LightCandel,
		MoveBlock,
		OpenChest,
		PickupLoot,
		ToggleDoor,
		ToggleSwitch
	}

	public bool IsProcessing;
	public bool IsHoldingBlock;
	public bool IsMovingBlock;

	private static ActionType _currentAction;

	public static ActionType CurrentAction {
		get { return _currentAction; }
	}

	private static Transform _currentActionTarget;

	public static Transform CurrentActionTarget {
		get { return _currentActionTarget; }
	}

	public static ActionManager Instance {
		get { return instance; }
	}

	private static List<ActionHost> _activeActions; 

	void Awake ()
	{
	    instance = this;
	}

	void Update ()
	{
		ProcessInput ();
	}

	public bool ProcessInput ()
	{
		// Key down sends true and key up sends false, so a host can tell a press from a release.
		if (Input.GetKeyDown (KeyCode.E)) {
			UseActionButton (true);
		} 
		else if (Input.GetKeyUp (KeyCode.E)) {
			UseActionButton (false);
		}
		return IsProcessing;
	}

    public void ResetAll()
    {
        ResetActionHosts();
        ResetTriggers();
    }

    public void ResetActionHosts()
    {
        // This searches the whole scene, so every host is reset, not only those in the list.
        ActionHost[] hosts = FindObjectsOfType<ActionHost>();
        Debug.Log("ActionHosts Found: "+ hosts.Length);
        foreach (ActionHost actionHost in hosts)
        {
            actionHost.ResetAction();
        }
    }

    public void ResetTriggers()
    {
        ActionTrigger[] triggers = FindObjectsOfType<ActionTrigger>();
        Debug.Log("Triggers Found: " + triggers.Length);
        foreach (ActionTrigger trigger in triggers)
        {
            trigger.ResetTrigger();
        }
    }

	public static void UseActionButton (bool isPressed)
	{
        // With an empty list the press is dropped. DontRequireReceiver keeps a target without a
        // UseAction method from raising an error.
        if (ActiveActions.Count > 0)
        {
            ActiveActions[0].TargetHost.SendMessage("UseAction", isPressed, SendMessageOptions.DontRequireReceiver);
        }
	}

// ----------------- ACTION LIST MANAGEMENT

	public static List<ActionHost> ActiveActions {
		// The list is created on first access, so the static methods never see null.
		get {
			if (_activeActions == null) {
				_activeActions = new List<ActionHost> ();
			}
			return _activeActions;
		}
	}

	public static void TriggerAction (ActionHost action)
	{
        Debug.Log("Sending One Shot Trigger Message to ["+action.gameObject.name+"]");
        // This is sent to the host's own object rather than its TargetHost, and the active list is
        // left untouched.
        action.gameObject.SendMessage("ReceiveTrigger", false);
	}

	public static void AddAction (ActionHost action)
	{
        Debug.Log("AddAction: host: [" + action.TargetHost.name + "] action: [" + action.TargetAction + "]");
		// Duplicates are ignored, so a host that is added twice still appears once.
		if (!ActiveActions.Contains (action)) {
			ActiveActions.Add (action);
			// StartCoroutine runs the coroutine up to its first yield at once, so the flag is
			// already set before the next add and no second sorter starts.
			if (ActiveActions.Count > 1 && !_isSortingActions) {
				Instance.StartCoroutine (Instance.SortActionDistances ());
			}
		}
	}

	public static void RemoveAction (ActionHost action)
	{
        Debug.Log("RemoveAction: host: [" + action.TargetHost.name + "] action: [" + action.TargetAction + "]");
		if (ActiveActions.Contains (action)) {
			ActiveActions.Remove (action);
		}
	}

	public static void ChangeCurrentAction (ActionHost host)
	{
        // A Default action means the host offers nothing right now, so it leaves the list; any
        // other type joins it.
        Debug.Log("ChangeCurrentAction: host: [" + host.TargetHost.name + "] action: [" + host.TargetAction + "]");

        //Context Check
		if (host.TargetAction == ActionType.Default) {
			if (ActiveActions.Contains (host)) {
                Debug.LogWarning ("Removing Action Host: " + host.TargetHost.name);
				ActiveActions.Remove (host);
			}
		} 
		else {
			if (!ActiveActions.Contains (host)) {
                Debug.LogWarning ("Adding Action Host: " + host.TargetHost.name);
				ActiveActions.Add (host);
			}
		}
	
		//Resort the list if there is more than one actionhost
		if (ActiveActions.Count > 1 && !_isSortingActions) {
			Instance.StartCoroutine (Instance.SortActionDistances ());
		} else if (ActiveActions.Count == 1) {
			// A lone host is never sorted, so it is enabled here directly.
			ActiveActions [0].TargetHost.SendMessage ("EnableAction", SendMessageOptions.DontRequireReceiver);
		}
	}

    /// <summary>
    /// This stays true while a sorter coroutine is running.
    /// </summary>
    private static bool _isSortingActions;

	public IEnumerator SortActionDistances ()
	{
	    Debug.Log("Sorting Actions");

        // The loop runs once per frame until one or no host remains, then clears the flag so the
        // next add can start a new sorter.
        while (ActiveActions.Count > 1)
        {
            if (!_isSortingActions)
            {
                _isSortingActions = true;
            }

            var tempTopAction = ActiveActions[0];

            SortActionsByDistanceToPlayer();

            // Only a change of leader sends EnableAction, so the same leader is not re-enabled
            // every frame.
            if (ActiveActions[0] != tempTopAction)
            {
                ActiveActions[0].TargetHost.SendMessage("EnableAction", SendMessageOptions.DontRequireReceiver);
            }


            yield return null;
        }

	    Debug.Log("No Longer Sorting Actions");
        _isSortingActions = false;
        yield return null;
    }

    private void SortActionsByDistanceToPlayer()
    {
        if (ActiveActions.Count > 1)
        {
            if (PlayerManager.Instance == null)
            {
                return;
            }
            // Hosts are ranked by the dot product of the unit direction to the host with the
            // player's forward vector, and the negated comparison puts the highest value first.
            // Distance does not count: a host straight ahead (dot 1) outranks a nearer one to the
            // side (dot 0). Without a player, the order is left as it is.
            ActiveActions.Sort(delegate (ActionHost c1, ActionHost c2)
            {
                var direction1 = (c1.TargetHost.transform.position - PlayerManager.Instance.transform.position).normalized;
                var dot1 = Vector3.Dot(direction1, PlayerManager.Instance.transform.forward);
                var direction2 = (c2.TargetHost.transform.position - PlayerManager.Instance.transform.position).normalized;
                var dot2 = Vector3.Dot(direction2, PlayerManager.Instance.transform.forward);

                // Reverse order comparison
                return -dot1.CompareTo(dot2);
            });
            
        }
    }
}
