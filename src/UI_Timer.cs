/*
 * Shows the round time left as minutes and seconds, turning red for the last minute.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Timer : MonoBehaviour {
	GameManager gameManager;
	Text myText;

	void Start () {
		gameManager = FindObjectOfType<GameManager>();
		myText = GetComponent<Text>();
	}

	void Update()
	{
		if (gameManager != null)
		{
			int seconds = Mathf.RoundToInt(gameManager.GetRemainingRoundTime());

			string returnString = string.Empty;

			//Find minutes
			int minutes;
			int remainingSeconds;

			// 125 seconds becomes 2 minutes and 5 seconds, shown as 2:05; anything under 60 shows
			// 0 minutes.
			if (seconds >= 60)
			{
				minutes = seconds / 60;
				remainingSeconds = seconds - (minutes * 60);
			}

			else
			{
				minutes = 0;
				remainingSeconds = seconds;
			}

			if (remainingSeconds < 10)
			{
				returnString = minutes + ":0" + remainingSeconds;
			}

			else
			{
				returnString = minutes + ":" + remainingSeconds;
			}

			myText.text = returnString;

			if (seconds <= 60)
			{
				myText.color = Color.red;
			}

			else
			{
				myText.color = Color.white;
			}
		}

		else
		{
			myText.text = string.Empty;
		}

	}
}
