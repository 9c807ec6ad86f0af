using UnityEngine;
using VIDE_Data;

/// <summary>
/// Empty; dialogue is handled by DialogueManager.
/// </summary>
public class ManagerDialog : MonoBehaviour {
	//will not be used as long as dialogue manager being used
}
