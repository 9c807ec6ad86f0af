/*
 * Handles UI cancel, select and submit events on its object; cancel calls GUIManager's
 * PauseButton, while select and submit only log.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PauseMenuNavigator : MonoBehaviour, ISubmitHandler, ICancelHandler, ISelectHandler {
    public void OnCancel(BaseEventData eventData)
    {
        GUIManager.Instance.PauseButton();
    }

    public void OnSelect(BaseEventData eventData)
    {
        Debug.Log("Select!");
    }

    public void OnSubmit(BaseEventData eventData)
    {
        Debug.Log("Submit!");
    }
}
