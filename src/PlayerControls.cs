using InControl;
using UnityEngine;

public class PlayerControls : PlayerActionSet {
	public PlayerAction Attack;
	public PlayerAction SpellAttack;
	public PlayerAction ChangeSpell;
	public PlayerAction Dash;
	public PlayerAction BackSlide;
	public PlayerAction Jump;
	public PlayerAction Start;
	public PlayerAction Left;
	public PlayerAction Right;
	public PlayerAction Up;
	public PlayerAction Down;

	public PlayerTwoAxisAction Move;
	// Here we define the original demo control configuration.
	public PlayerControls()
	{
		Attack = CreatePlayerAction( "Attack" );
		SpellAttack = CreatePlayerAction ( "SpellAttack" );
		ChangeSpell = CreatePlayerAction ( "ChangeSpell" );
		Dash = CreatePlayerAction( "Dash" );
		BackSlide = CreatePlayerAction ("BackSlide");
		Start = CreatePlayerAction( "Start" );
		Jump  = CreatePlayerAction( "Jump" );
		Left  = CreatePlayerAction( "Move Left" );
		Right = CreatePlayerAction( "Move Right" );
		Up    = CreatePlayerAction( "Move Up" );
		Down  = CreatePlayerAction( "Move Down" );
		// Move is built from the four directional actions, so bindings added to Left, Right, Down
		// and Up also drive this two-axis action.
		Move  = CreateTwoAxisPlayerAction( Left, Right, Down, Up );


	}

	/// <summary>
	/// The default set is created once on first access and shared from then on.
	/// </summary>
	public static PlayerControls Default
	{
		get
		{
			if( defaultControls == null )
			{
				defaultControls = CreateWithDefaultBindings();
			}
			return defaultControls;
		}
	}


	static PlayerControls defaultControls;

	static PlayerControls CreateWithDefaultBindings()
	{
		var playerActions = new PlayerControls();
	
		playerActions.Jump.AddDefaultBinding( Key.Space );
		playerActions.Jump.AddDefaultBinding( InputControlType.Action1 );

		playerActions.Attack.AddDefaultBinding( Key.J );
		playerActions.Attack.AddDefaultBinding ( InputControlType.Action3);

		playerActions.SpellAttack.AddDefaultBinding ( Key.K);
		playerActions.SpellAttack.AddDefaultBinding (InputControlType.Action4);
		playerActions.SpellAttack.AddDefaultBinding (Mouse.RightButton);

		playerActions.ChangeSpell.AddDefaultBinding( Key.I );
		playerActions.ChangeSpell.AddDefaultBinding( InputControlType.RightBumper );

		playerActions.Dash.AddDefaultBinding( Key.L );
		playerActions.Dash.AddDefaultBinding (InputControlType.Action2);
		
		// The left arrow key triggers BackSlide as well as any Left binding, so a keyboard player
		// pressing it gets both actions.
		playerActions.BackSlide.AddDefaultBinding (InputControlType.LeftBumper);
		playerActions.BackSlide.AddDefaultBinding (Key.LeftArrow);

		playerActions.Start.AddDefaultBinding( InputControlType.Command );
		playerActions.Start.AddDefaultBinding( Key.Return );

		playerActions.Up.AddDefaultBinding( Key.W );
		playerActions.Down.AddDefaultBinding( Key.S );
		playerActions.Left.AddDefaultBinding( Key.A );
		playerActions.Right.AddDefaultBinding( Key.D );
	
		playerActions.Left.AddDefaultBinding( InputControlType.LeftStickLeft );
		playerActions.Right.AddDefaultBinding( InputControlType.LeftStickRight );
		playerActions.Up.AddDefaultBinding( InputControlType.LeftStickUp );
		playerActions.Down.AddDefaultBinding( InputControlType.LeftStickDown );

		playerActions.Left.AddDefaultBinding( InputControlType.DPadLeft );
		playerActions.Right.AddDefaultBinding( InputControlType.DPadRight );
		playerActions.Up.AddDefaultBinding( InputControlType.DPadUp );
		playerActions.Down.AddDefaultBinding( InputControlType.DPadDown );

		// This overrides the standard threshold of 0.25. A threshold value of 0.6
		// means the stick must be moved with an intensity of at least 60% of the
		// stick's maximum value in any cardinal direction in order to activate the
		// action bound to the stick.
		playerActions.Down.StateThreshold = 0.6f;
		
		// And this shows how you can intercept the binding listen process.
		// We want to use the escape key to terminate binding and not as a
		// valid key binding. This demonstrates how to intercept the process
		// and allow you to be more selective in what can be bound and what cannot.
		playerActions.ListenOptions.IncludeUnknownControllers = true;
		// Listening stops adding bindings to an action once it holds four.
		playerActions.ListenOptions.MaxAllowedBindings = 4;

		playerActions.ListenOptions.OnBindingFound = ( action, binding ) => {
			// Escape ends the listen and returning false keeps it from being bound to the action.
			if (binding == new KeyBindingSource( Key.Escape ))
			{
				action.StopListeningForBinding();
				return false;
			}
			return true;
		};

		playerActions.ListenOptions.OnBindingAdded += ( action, binding ) => {
			Debug.Log( "Binding added... " + binding.DeviceName + ": " + binding.Name );
		};

		playerActions.ListenOptions.OnBindingRejected += ( action, binding, reason ) => {
			Debug.Log( "Binding rejected... " + reason );
		};

		return playerActions;
	}
}
