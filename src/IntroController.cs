/*
 * Fades intro panels in and out on request. Both fades share isInside: a fade-in continues only
 * while it is true and a fade-out only while it is false, so a new show or hide stops the opposite
 * fade within a frame.
 */
using UnityEngine;
using System.Collections;

public class IntroController : MonoBehaviour {
    Canvas myCanvas;
    public CanvasGroup[] introPanels;
    public float fadeSpeed;

    bool isInside = false;
    
    void Awake() {
        myCanvas = GetComponent<Canvas>();
        // Needs a scene object named UICamera that has a Camera.
        myCanvas.worldCamera = GameObject.Find("UICamera").GetComponent<Camera>();
    }
    
    public void ShowInfo(int info) {
        isInside = true;
        StartCoroutine(fadeInPanel(introPanels[info]));
    }
    
    public void HideInfo(int info) {
        isInside = false;
        StartCoroutine(fadeOutPanel(introPanels[info]));
    }
    
    IEnumerator fadeInPanel(CanvasGroup canvas) {
        // Each fade-in restarts from fully transparent, even if a fade-out left the panel partly
        // visible.
        canvas.alpha = 0;
        while (canvas.alpha < 1) {
            canvas.alpha += fadeSpeed * Time.deltaTime;
            if (isInside) {
                yield return null;
            } else {
                yield break;
            }
        }
    }
    
    IEnumerator fadeOutPanel(CanvasGroup canvas) {
    
        while (canvas.alpha > 0) {
            canvas.alpha -= fadeSpeed * Time.deltaTime;
            if (!isInside) {
                yield return null;
            } else {
                yield break;
            }
        }
    }
}
