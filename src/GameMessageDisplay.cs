using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows queued messages one at a time, each sliding in from the right, staying for a while, then
/// sliding out.
/// </summary>
public class GameMessageDisplay : MonoBehaviour {

    public struct PendingMessage 
    {
        public string msg;
        public float displayDuration;
    }

    public GameObject Panel;
    public Text messageLabel;
    /// <summary>
    /// The queue is static, so AddMessage works without an instance and messages added before Awake
    /// are kept and shown later.
    /// </summary>
    private static Queue<PendingMessage> pendingMessages = new  Queue<PendingMessage>();
    private bool isShowingMessage;
    static GameMessageDisplay _instance;

    private Vector2 InPosition;
    private Vector2 OutPosition;

    void Awake () 
    {
        Init();
        this.isShowingMessage = false;
    }

    static GameMessageDisplay Instance()
    {
        if(!_instance)
        {
            _instance = FindObjectOfType<GameMessageDisplay>();
        }

        return _instance;
    }
    
    /// <summary>
    /// this is the initialization function. It stores the ON and OFF
    /// positions of the message box, based on its position in the 
    /// editor.
    /// </summary>
    void Init()
    {
        RectTransform rectTransform = Panel.GetComponent<RectTransform>();

        // store the anchored position as the IN position
        this.InPosition = rectTransform.anchoredPosition;
        // The off-screen position is one panel width plus 150 to the right of where the panel sits
        // in the editor.
        this.OutPosition = this.InPosition + Vector2.right * (rectTransform.rect.width + 150);
        rectTransform.anchoredPosition = this.OutPosition;
        _instance = this;
    }

    /// <summary>
    /// Stops any running animation, shows the notification and
    /// queues the animations.
    /// </summary>
    void ActivateWithMessage(string message, float duration)
    {
        // Stops any running slide so two animations never fight over the panel.
        StopAllCoroutines();

        // Reset the panel's position & activeness
        ResetPositions();        

        // Set the message
        this.messageLabel.text = message;

        // Start the animation coroutine.
        StartCoroutine(Animation(duration));
    }

    IEnumerator Animation(float messageDuration)
    {
        this.isShowingMessage = true;
        Panel.SetActive(true);

        // Move to the in position
        yield return StartCoroutine(Move(OutPosition, InPosition));

        // WaitForSeconds uses scaled time, so the on-screen hold stops while Time.timeScale is 0,
        // as it is when paused or ended.
        yield return new WaitForSeconds(messageDuration);

        // Move back to the out position
        yield return StartCoroutine(Move(InPosition, OutPosition));

        ResetPositions();
        this.isShowingMessage = false;
        Panel.SetActive(false);
    }

    /// <summary>
    /// This is the function that moves the panel.
    /// </summary>
    IEnumerator Move(Vector3 StartPosition, Vector3 EndPosition)
    {
        float time = 1f;
        float t = 0f;
        while(t <= 1)
        {
            // Unscaled time lets the slides run even while the game is paused. Each slide takes
            // about 1 second.
            t += Time.unscaledDeltaTime/time;
            // SmoothStep applied twice gives a sharper ease in and out than a single SmoothStep.
            Panel.transform.GetComponent<RectTransform>().anchoredPosition = Vector3.Lerp(StartPosition, EndPosition, Mathf.SmoothStep(0, 1, Mathf.SmoothStep(0, 1, t)));
            yield return 0;
        }
    }

    /// <summary>
    /// Resets all the positions (IN & OUT). This is used to reset the 
    /// panel's position when its not needed.
    /// </summary>
    void ResetPositions()
    {
        Panel.transform.GetComponent<RectTransform>().anchoredPosition = this.OutPosition;
    }

    void Update()
    {
        if(pendingMessages.Count > 0)
        {
            // The next message is only taken once the current animation has fully finished.
            if(!this.isShowingMessage)
            {
                var nextMessage = pendingMessages.Dequeue();
                ActivateWithMessage(nextMessage.msg, nextMessage.displayDuration);
            }
        }
    }

    public static void AddMessage(string message)
    {
        float duration = 4f;
        pendingMessages.Enqueue(new PendingMessage() {msg = message, displayDuration = duration});
    }
}
