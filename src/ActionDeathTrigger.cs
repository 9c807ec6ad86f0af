/*
 * Fires a set of action hosts through ActionManager and can then switch the music, either at once
 * or after a delay that may be silent.
 */
using UnityEngine;

public class ActionDeathTrigger : MonoBehaviour
{
    public ActionHost[] ActionTargets;
    public bool IsBoss;
    public bool changeMusicAfterDeath;
    public bool isMusicDelaySilent;
    public AudioManager.Music requestedMusic;
    public float musicDelay;

    public void FireTrigger()
    {
        if (ActionTargets != null)
        {
            foreach (ActionHost ah in ActionTargets)
            {
                ActionManager.TriggerAction(ah);
            }
        }
        if (changeMusicAfterDeath)
        {
            if (musicDelay > 0)
            {
                if (isMusicDelaySilent)
                {
                    AudioManager.Instance.StopMusic();
                }
                // Example: musicDelay 3 with isMusicDelaySilent set stops the current track now
                // and starts requestedMusic 3 seconds later at position 0; Invoke finds
                // ChangeMusic by its name string.
                Invoke("ChangeMusic", musicDelay);
            }
            else
            {
                ChangeMusic();
            }
        }
    }
    void ChangeMusic()
    {
        AudioManager.Instance.PlayMusic(requestedMusic, 0f);
    }
}
