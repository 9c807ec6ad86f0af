/*
 * Plays requestedMusic from musicStartPosition whenever any 2D collider enters, with no tag check.
 */
using UnityEngine;

public class ActionMusicTrigger : MonoBehaviour
{
    public AudioManager.Music requestedMusic;
    public float musicStartPosition;

    void OnTriggerEnter2D(Collider2D other)
    {
        AudioManager.Instance.PlayMusic(requestedMusic, musicStartPosition);
    }
}
