/*
 * Slides a door between two positions when it receives a ToggleDoor trigger, with an optional
 * sound and particle emission during the move, and sends it back to its default side on reset.
 * IsOpen records the side the door is heading to.
 */
using UnityEngine;

public class ActionDoor : ActionHost
{
    public Vector3 Open;
    public Vector3 Closed;
    public AudioClip DoorSlideSound;
    public bool IsOpenDefault;
    public bool IsOpen;
    public float Speed = 0.5f;
    public ParticleSystem DoorParticles;

    public override void ResetAction()
    {
        Debug.Log("Reset ActionDoor " + name);
        if (IsOpenDefault)
        {
            // DoorToggleComplete is passed by name as the completion argument; that method turns
            // particle emission back off.
            this.gameObject.MoveTo(Open, Speed, 0f, EaseType.linear, true, "DoorToggleComplete");
        }
        else
        {
            this.gameObject.MoveTo(Closed, Speed, 0f, EaseType.linear, true, "DoorToggleComplete");
        }

        IsOpen = IsOpenDefault;
    }

    protected override void ReceiveTrigger(bool triggerState)
    {
        Debug.Log("ActionDoor: Received Trigger Message! TargetAction[" + TargetAction + "]");
        if (TargetAction == ActionManager.ActionType.ToggleDoor)
        {
            ToggleDoor();
        }
    }

    void ToggleDoor()
    {
        if (DoorSlideSound != null)
        {
            AudioManager.Instance.audioUI.PlayOneShot(DoorSlideSound);
        }
        if (DoorParticles != null)
        {
            DoorParticles.enableEmission = true;
        }
        if (IsOpen)
        {
            this.gameObject.MoveTo(Closed, Speed, 0f, EaseType.linear, true, "DoorToggleComplete");
        }
        else
        {
            this.gameObject.MoveTo(Open, Speed, 0f, EaseType.linear, true, "DoorToggleComplete");
        }
        // Flipped when the move starts, not when it ends, so during the slide IsOpen already names
        // the target side.
        IsOpen = !IsOpen;
    }
    void DoorToggleComplete()
    {
        Debug.Log("DoorToggleComplete: IsOpen: " + IsOpen);
        if (DoorParticles != null)
        {
            DoorParticles.enableEmission = false;
        }
    }
}
