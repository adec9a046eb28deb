/*
 * Drives the on-screen interface from events. In Start it subscribes to the game's state changes
 * and the player's catch and biting events. It swaps the paused, ended and fishing panels and
 * shows timed hints. ShowMessage sets the text and an expiry time that Update checks to clear it,
 * so a newer message replaces an older one along with its timer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIManager : MonoBehaviour {
	GameManager gameManager;
	Player player;
	Bobber bobber;

	public GameObject UI_Paused;
	public GameObject UI_Ended;
	public GameObject UI_Fishing;

	public Text hintMessageText;
	public Text totalFishCaught;
	public Text totalScoreText;

	public RectTransform HookingRing;

	float displayTimer = 0;

	bool teleportNotificationSent = false;

	bool hooking = false;

	void Start () {
		gameManager = FindObjectOfType<GameManager>();
		gameManager.onGameStateChange += onGameStateChange;

		player = FindObjectOfType<Player>();
		player.onFishCaught += onFishCaught;


		player.onFishBiting += onFishBiting;

		ShowMessage("Left mouse: cast (hold to charge.)", 3);
	}

	void Update()
	{
		if (Time.timeSinceLevelLoad > displayTimer)
		{
			hintMessageText.text = string.Empty;
		}
	}

	void onFishCaught(Fish fish)
	{
		// The length is followed by an inch mark and the name, with the points on a second line.
		string newMessage = "Caught " + fish.FishLength + "\" " + fish.GetName() + "! \n+" + fish.fishScore + "pts";
		ShowMessage(newMessage, 3);
	}

	private void onFishBiting(bool biting, float scale)
	{
		// The ring shows only while a fish is biting; its scale follows the fraction of the biting
		// window that is left.
		HookingRing.gameObject.SetActive(biting);
		if(biting)
			HookingRing.localScale = new Vector3(scale, scale);
	}

	private void onGameStateChange(GameManager.GameState state)
	{
		switch (state)
		{
			// Entering Ended also fills in the catch count and the final score.
			case GameManager.GameState.Ended:
				UI_Ended.SetActive(true);
				UI_Paused.SetActive(false);
				UI_Fishing.SetActive(false);
				ShowTotalFish();
				totalScoreText.text = "Score: " + player.totalScore;
				break;

			case GameManager.GameState.Paused:
				UI_Ended.SetActive(false);
				UI_Paused.SetActive(true);
				UI_Fishing.SetActive(false);
				break;

			case GameManager.GameState.Fishing:
				UI_Ended.SetActive(false);
				UI_Paused.SetActive(false);
				UI_Fishing.SetActive(true);

                break;
        }
    }

    public void RestartGame()
    {
        // Restarts by reloading the active scene by name.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void UnpauseGame()
    {
        if (gameManager != null)
            gameManager.SetState(GameManager.GameState.Fishing);
    }

    public void ShowMessage(string msg, float displayTime)
    {
		hintMessageText.text = msg;
		displayTimer = Time.timeSinceLevelLoad + displayTime;
	}

	void ShowTotalFish()
	{
		totalFishCaught.text = "Total fish caught: " + player.GetTotalFish();
	}
}
