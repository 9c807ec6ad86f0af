using UnityEngine;

public class AnimationEnd : MonoBehaviour {

	public GUIManager guiManager;

	/// <summary>
	/// Meant to be called as an animation event; it does nothing if no guiManager is assigned.
	/// </summary>
	public void animationDone() {

		// Call back to Gui Manager
		if (guiManager) {
			guiManager.animationDone ();
		}
	}

}
