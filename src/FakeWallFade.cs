/*
 * Fades the parent tilemap's material out to clear when the player enters this trigger, and back
 * to white when the player leaves, each over 0.5 s. The color is set on the tilemap's Material, so
 * every tile drawn with it fades together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;


public class FakeWallFade : MonoBehaviour {
    Tilemap tilemap;

	// Use this for initialization
	void Start () {
        tilemap = transform.parent.GetComponent<Tilemap>();
	}

    public void FadeOut()
    {
        StartCoroutine(fadeOut());
    }

    public void FadeIn()
    {
        StartCoroutine(fadeIn());
    }

    IEnumerator fadeOut()
    {
        float elapsedTime = 0f;
        float time = .5f;
        while (elapsedTime < time)
        {
            // Worked example: at an elapsedTime of 0.25 s the lerp is halfway, white at alpha 0.5.
            // The line after the loop sets the exact end color, because the last step stops short
            // of 1.
            tilemap.Material.color = Color.Lerp(Color.white, Color.clear, elapsedTime / time);
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        tilemap.Material.color = Color.clear;
    }

    IEnumerator fadeIn()
    {
        float elapsedTime = 0f;
        float time = .5f;
        while (elapsedTime < time)
        {
            tilemap.Material.color = Color.Lerp(Color.clear, Color.white, elapsedTime / time);
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        tilemap.Material.color = Color.white;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            FadeOut();
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            FadeIn();
        }
    }
}
