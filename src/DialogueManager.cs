using UnityEngine;
using VIDE_Data;

/// <summary>
/// Runs one VIDE dialogue at a time: each line is logged, Jump moves to the next, and the player has
/// no input while it runs.
/// </summary>
public class DialogueManager : MonoBehaviour {

	private static DialogueManager instance;

	// The frame Begin ran, so the press that started a dialogue does not also skip its first line.
	int beginFrame;

	// Set when the last line is passed; LateUpdate ends the dialogue after every Update of that frame,
	// so the press that closes it does not also jump.
	bool isEnding;

	public static DialogueManager Instance
	{
		get
		{
			return instance;
		}
	}

	public bool IsDialogueActive
	{
		get { return VD.isActive; }
	}

	void Awake()
	{
		instance = this;
	}

	public void Begin(VIDE_Assign dialogue)
	{
		Debug.Log("Dialogue Begin: " + dialogue.alias);
		VD.BeginDialogue(dialogue);
		beginFrame = Time.frameCount;
		PlayerManager.Instance.SendMessage("OnConversationStart", dialogue.transform);
		ShowLine();
	}

	void Update()
	{
		if (VD.isActive && Time.frameCount != beginFrame && PlayerControls.Default.Jump.WasPressed)
		{
			VD.Next();
			ShowLine();
		}
	}

	void LateUpdate()
	{
		if (isEnding)
		{
			isEnding = false;
			End();
		}
	}

	void ShowLine()
	{
		if (VD.nodeData.isEnd)
		{
			isEnding = true;
			return;
		}
		Debug.Log("Dialogue: " + VD.nodeData.text);
	}

	void End()
	{
		Transform actor = VD.assigned.transform;
		VD.EndDialogue();
		Debug.Log("Dialogue End");
		PlayerManager.Instance.SendMessage("OnConversationEnd", actor);
	}
}
