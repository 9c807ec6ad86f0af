/*
 * Reads the PlayerControls bindings each frame and forwards them to PlayerController2D. Movement
 * is quantized to -1, 0 or 1 on each axis before SetDirectionalInput and SetCharacterFacing. While
 * a cinematic plays, MovePlayer actions supply the horizontal direction and button handling is
 * skipped. When input is disabled and no cinematic is playing, movement is zeroed and no buttons
 * are read.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerController2D))]
public class PlayerInput : MonoBehaviour {

	PlayerController2D player;
    public PlayerControls controls;

    /// <summary>
    /// Unquantized direction from the last frame that read input.
    /// </summary>
    public Vector2 rawDirectionalInput;



    void Start ()
    {
		player = GetComponent<PlayerController2D> ();
        controls = PlayerControls.Default;



    }
	
	void Update ()
    {
        if (!player.isInputEnabled && !ManagerCinematic.Instance.IsPlaying)
        {
            player.SetDirectionalInput(new Vector2(0, 0));
        }
        else
        {
            Vector2 directionalInput = Vector2.zero;

            if (ManagerCinematic.Instance.IsPlaying)
            {
                ManagerCinematic.CinematicAction currentAction = ManagerCinematic.Instance.ActiveAction;
                // Cinematic actions other than MovePlayer leave the input at zero.
                if (currentAction.Action == ManagerCinematic.CinematicAction.ActionType.MovePlayer)
                {
                    Debug.Log("Move! direction: " + currentAction.MoveDirection.x);
                    directionalInput = new Vector2(currentAction.MoveDirection.x, 0);
                }
            }
            else
            {
                directionalInput = new Vector2(controls.Move.X, controls.Move.Y);
            }

            rawDirectionalInput = directionalInput;

            // Horizontal input uses a 0.4 dead zone, so 0.3 becomes 0 and 0.5 becomes 1. Vertical
            // input takes the sign of any nonzero value.
            directionalInput.x = directionalInput.x > 0.4f ? 1 : directionalInput.x < -0.4f ? -1 : 0;
            directionalInput.y = directionalInput.y > 0 ? 1 : directionalInput.y < 0 ? -1 : 0;

            player.SetDirectionalInput(directionalInput);
            player.SetCharacterFacing(directionalInput.x);

            if (ManagerCinematic.Instance.IsPlaying)
                return;

            // Jump events are ignored while Down is held, because Down+Jump is the slide and
            // drop-through combination handled below.
            if (!controls.Down.IsPressed && controls.Jump.WasPressed)
            {
                player.OnJumpInputDown();
            }
            if (!controls.Down.IsPressed && controls.Jump.WasReleased)
            {
                player.OnJumpInputUp();
            }

            if (controls.Attack.WasPressed)
            {
                player.OnAttackInputPressed();
            }
            if (controls.SpellAttack.WasPressed)
            {
                player.OnSpellAttackInputPressed();
            }
            if (controls.ChangeSpell.WasPressed)
            {
                player.OnChangeSpellInputPressed();
            }

            if (controls.Dash.WasPressed)
            {
                player.OnDashInputPressed();
            }

            if (controls.Down.WasPressed)
            {
                player.OnDuckInputDown();
            }
            if (controls.Down.WasReleased)
            {
                player.OnDuckInputUp();
            }

            // This checks held buttons, so OnSlideInputPressed is called every frame both are
            // down; its isMoveBusy and isSlideBusy checks stop repeats.
            if (controls.Down.IsPressed && controls.Jump.IsPressed)
            {
                player.OnSlideInputPressed();
            }
        }
    }
}
