/*
 * Runs the timed round and the pause and end screens. Escape toggles pausing, and the round ends
 * once the time limit runs out. SetState applies the cursor lock, blur and timeScale for each
 * state, then raises onGameStateChange.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class GameManager : MonoBehaviour 
{

    /// <summary>
    /// The empty default delegate means Invoke works even with no subscribers.
    /// </summary>
    public event GameStateChanged onGameStateChange = delegate {};
    public enum GameState{ Fishing, Paused, Ended }
    public GameState gameState;
    public int maxTimeLimitInSec = 120;
    /// <summary>
    /// ReduceTime moves this value back, which shortens the round.
    /// </summary>
    private float roundStartTime;
    private float roundTimeRemaining;

    void Start() 
    {
        roundStartTime = Time.timeSinceLevelLoad;

        Time.timeScale = 1;
        Camera.main.GetComponent<Blur>().enabled = false;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    void Update() 
    {
        if(Input.GetKeyUp(KeyCode.Escape) && gameState != GameState.Ended)
        {
            if(gameState == GameState.Paused)
            {
                SetState(GameState.Fishing);
            }
            else
            {
                SetState(GameState.Paused);
            }
        }

        // Time.timeSinceLevelLoad is scaled time, so the clock stops while timeScale is 0.
        // Example: with a start of 0 and a 120-second limit, 20 seconds remain at 100.
        roundTimeRemaining = roundStartTime + maxTimeLimitInSec - Time.timeSinceLevelLoad;
        if(roundTimeRemaining <= 0)
        {
            // This guard makes Ended and its event fire only once.
            if(gameState != GameState.Ended)
            {
                SetState(GameState.Ended);
            }
        }
    }
    
    
    public void SetState(GameState state)
    {
        gameState = state;
        switch(state)
        {
            case GameState.Ended:
                Camera.main.GetComponent<Blur>().enabled = true;
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                Time.timeScale = 0f;
                break;
            case GameState.Paused:
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;

                Camera.main.GetComponent<Blur>().enabled = true;
                Time.timeScale = 0f;
                break;
            case GameState.Fishing:
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                Camera.main.GetComponent<Blur>().enabled = false;
                Time.timeScale = 1f;
                break;
        }

        // Listeners are notified on every call, even when the state is unchanged.
        onGameStateChange.Invoke(gameState);
    }

    public float GetRemainingRoundTime()
    {
        return roundTimeRemaining;
    }

    public bool ReduceTime(float deduction)
    {
        // Keeps at least 3 seconds in hand: with 20 remaining, a deduction of 15 passes and leaves
        // 5, while 18 is refused. The new remaining time shows after the next Update.
        if (roundTimeRemaining - 3 > deduction) // we will allow some time for the player to respond to the rest of the scene.
        {
            roundStartTime -= deduction;
            return true;
        }
        else
        {
            Debug.Log("Cannot reduce " + roundTimeRemaining + " by " + deduction);
            return false;
        }
    }

    public delegate void GameStateChanged(GameState state);
}
