/*
 * Maps the player's state to an integer on the rod's Animator: 0 for resting states, 1 for
 * wind-up, and 2 for reeling or fighting.
 */
using UnityEngine;

public class Rod : MonoBehaviour {
	public Player myPlayer;

	int animationState;

	void Update()
	{
		// Any state not listed writes -1. The Animator is told only when the value changes, and
		// animationState starts at 0.
		int newState = -1;
		//DEFAULT - no transition
		switch (myPlayer.playerState)
		{
			case Player.PlayerState.Idle:
				newState = 0;
				break;

			case Player.PlayerState.Casting:
				newState = 0;
				break;
			
			case Player.PlayerState.Waiting:
				newState = 0;
				break;

			case Player.PlayerState.FishOn:
				newState = 0;
				break;

			case Player.PlayerState.WindUp:
				newState = 1;
				break;

			case Player.PlayerState.Reeling:
				newState = 2;
				break;

			case Player.PlayerState.Fighting:
				newState = 2;
				break;
		}

		if (newState != animationState)
		{
			GetComponent<Animator>().SetInteger("animationState", newState);
			animationState = newState;
		}
	}
}
