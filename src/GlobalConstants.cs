using UnityEngine;

// enums

// forming this way as opposed to using UnityEngine.SceneManagement.SceneManager.GetActiveScene().name because it's doubtful we'll need to reorder the maps with respects to each other too often
public enum EGameState {
	/// <summary>
	/// Values follow declaration order from 0; inserting a member shifts every later value.
	/// </summary>
	attract_screen = 0,
	how_to_play,
	active,
	paused,
	game_over,
	leaderboards,
}

public enum ETankMoveState {
	moving = 0,
	not_so_much_with_the_moving,
}

public enum EShipForm {
	square = 0,
	triangle,
	circle,
}

public enum EEvlatroAnimBehavior {
	loop_idle = 0,
	play_once,
	play_once_and_hide,
	play_once_and_destroy,
}
