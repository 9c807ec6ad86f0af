using MelbeLix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ManagerCinematic : MonoBehaviour
{
	private static ManagerCinematic instance;


	/// <summary>
	/// One step of a cinematic; only the fields for its Action are read.
	/// </summary>
	[System.Serializable]
	public class CinematicAction
	{
		public enum ActionType
		{
			CameraToTarget, 
			CameraToPlayer, 
			MovePlayer, 
			PlayAnimation, 
			ExecuteSkill, 
			StartDialog, 
			EndDialog, 
			StartQuest, 
			EndQuest
		}

		public ActionType	Action;
		public float	Delay;

		//Camera Movement
		public Transform Target;
		
		//Player Movement
		public Vector3 MoveDirection;
		public float MoveDuration;
		
		//Play Animation
		public string AnimationName;
		public float AnimationSpeed;

		public CinematicAction(ActionType action, float delay = 0, Transform target = null, Vector3 moveDirection = default(Vector3), float moveDuration = 0, string animationName = "", float animationSpeed = 0)
		{
			Action = action;
			Delay = delay;

			Target = target;

			MoveDirection = moveDirection;
			MoveDuration = moveDuration;

			AnimationName = animationName;
			AnimationSpeed = animationSpeed;
		}
	}
	
	public static ManagerCinematic Instance
	{
		get
		{
			return instance;
		}
	}
	
	private void Awake()
	{
		instance = this;
	}		



	public bool IsPlaying = false;
	
	private List<CinematicAction> _currentActions;
	
	public CinematicAction ActiveAction;

	//Begin a cinematic. Set the player controller to locked. Begin the first action
	public void Begin(List<CinematicAction> actions)
	{
		Debug.LogWarning("Beginning Cinematic");

		IsPlaying = true;

		SetPlayerInputLocked(IsPlaying);
		_currentActions = actions;
		StartCoroutine(PerformActions());
	}

	public void End()
	{
		Debug.LogWarning("Ending Cinematic");
		IsPlaying = false;

		SetPlayerInputLocked(IsPlaying);
	}
	
	private bool _waitForNextAction = true;
	
	private IEnumerator PerformActions()
	{
		if (_currentActions != null)
		{
			for (int i = 0; i < _currentActions.Count; i ++)
			{
				Debug.LogWarning("Performing action at index " + i + " " + _currentActions[i].Action);
				//Delay before the action
				if(_currentActions[i].Delay != 0)
					yield return new WaitForSeconds(_currentActions[i].Delay);

				ActiveAction = _currentActions[i];
				// Every step except the last waits until _waitForNextAction is cleared (a walk
				// clears it when it ends, the other steps at once) before the next begins.
				_waitForNextAction = i < _currentActions.Count - 1;
				
				switch (_currentActions[i].Action)
				{
					case CinematicAction.ActionType.CameraToTarget: 
						
						Debug.Log("Cinematic: Moving Camera To Target");
						_waitForNextAction = false;

						break;

					case CinematicAction.ActionType.CameraToPlayer:
						_waitForNextAction = false;
						break;
						
					case CinematicAction.ActionType.MovePlayer:
						
						Debug.Log(string.Format("Cinematic: Moving Player: direction:{0} duration:{1}", _currentActions[i].MoveDirection, _currentActions[i].MoveDuration));
						
						//Move the player in the specified direction for the specified duration
						float moveTime = Time.time;
						float moveEndTime = moveTime + _currentActions[i].MoveDuration;
						
						while (moveTime < moveEndTime)
						{
							// An active dialogue ends the walk early.
							if(DialogueManager.Instance.IsDialogueActive){
								break;
							}
							
							moveTime += Time.deltaTime;
							yield return new WaitForEndOfFrame();

						}
						_waitForNextAction = false;
						
						break;
						
					// Animation steps never wait.
					case CinematicAction.ActionType.PlayAnimation :
						_waitForNextAction = false;
						
						break;
				}
				Debug.LogWarning("Starting Wait for next action");
				yield return StartCoroutine(WaitForNextAction());
				
			}
		}
		
		//At the end of this action, return control back to the player
		End();

		yield return null;
	}
	
	IEnumerator WaitForNextAction()
	{
		//Hold off until the next action can be specified
		Debug.Log("Waiting for next action");
		while (_waitForNextAction)
		{
			yield return null;
		}
		
		Debug.Log("DONE waiting for next action");

	}

	public void SetPlayerInputLocked(bool isInputLocked)
	{
		if (!DialogueManager.Instance.IsDialogueActive)
			PlayerManager.Instance.IsInputEnabled = !isInputLocked;
	}
}
