/*
 * Drives a fishing bobber for one owning player. SetPlayer subscribes to the player's state-change
 * event, and OnPlayerStateChanged then switches the ripple particles and the bobber and fish
 * models for each state. Update bobs the model while the player waits. Collisions with
 * "Environment" objects splash and move a casting player on to Waiting, and contact with the boat
 * during a fish jump lands the fish. OnDestroy removes the subscription added in SetPlayer.
 */
using UnityEngine;

public class Bobber : MonoBehaviour
{
    //================================
    //Particles
    //================================
    public Transform Bobber_Model;
    public GameObject splash;
    public ParticleSystem idleRipples;
    public ParticleSystem movingRipples;
    public GameObject FishModel;
    public Rigidbody rigidBody;

    //Player owner
    private Player myPlayer;
    /// <summary>
    /// Set on the first water contact, so the big splash, drag change and Casting-to-Waiting move
    /// happen once; later contacts only make a small splash.
    /// </summary>
    private bool splashed;
    private bool hooking;
    private bool onWater;
    public bool IsOnWater {get{return onWater;}}

    public ParticleSystem smallSplash;
    /// <summary>
    /// Time.time before which DoSmallSplash stays silent.
    /// </summary>
    private float smallSplashDebounce;

    public Player Player
    {
        get
        {
            return myPlayer;
        }
    }

    void Start()
    {
        rigidBody = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Only the new state matters here; states not listed leave the particles and models as they
    /// are.
    /// </summary>
    void OnPlayerStateChanged(Player.PlayerState oldState, Player.PlayerState newState)
    {
        switch (newState)
        {
            case Player.PlayerState.Waiting:
                idleRipples.Play();
                movingRipples.Stop();
                break;
            case Player.PlayerState.Reeling:
                idleRipples.Stop();
                movingRipples.Play();
                break;
            case Player.PlayerState.FishOn:
                Bobber_Model.gameObject.SetActive(false);
                idleRipples.Stop();
                movingRipples.Play();
                break;
            case Player.PlayerState.Fighting:
                Bobber_Model.gameObject.SetActive(false);
                idleRipples.Stop();
                movingRipples.Play();
                break;
            case Player.PlayerState.Casting:
                idleRipples.Stop();
                movingRipples.Stop();
                break;
            case Player.PlayerState.FinalReel:
                Bobber_Model.gameObject.SetActive(true);
                movingRipples.Stop();
                idleRipples.Stop();
                // The fish model is shown only when a fish is held, so an empty reel-in brings
                // back just the bobber.
                if (myPlayer.GetFish() != null)
                {
                    FishModel.SetActive(true);
                }
                break;
        }
    }

    void Update()
    {
        if(myPlayer != null)
        {
            switch(myPlayer.playerState)
            {
                case Player.PlayerState.Waiting:
                    // Adds this frame's sine value and subtracts last frame's, so the model's
                    // offset is always sin(2πt)·0.05 along the bobber's up axis with no drift. For
                    // example, from t=0 to t=0.25 the steps add up to exactly 0.05, the peak of a
                    // one-second cycle.
                    if(Bobber_Model.gameObject.activeSelf)
                        Bobber_Model.position += Mathf.Sin(2.0f * Mathf.PI * Time.time) * 0.05f * transform.up
                                                - Mathf.Sin(2.0f * Mathf.PI * (Time.time - Time.deltaTime)) * 0.05f * transform.up;
                    break;
            }
        }

    }

    void OnCollisionEnter(Collision c)
    {
        if (c.gameObject.tag == "Environment" && myPlayer)
        {
            onWater = true;
            if (!splashed)
            {
                gameObject.GetComponent<Rigidbody>().drag = 0.5f;
                GetComponent<AudioSource>().Play();
                splash.SetActive(true);
                splashed = true;
                if(myPlayer.playerState == Player.PlayerState.Casting)
                {
                    myPlayer.SetState(Player.PlayerState.Waiting);
                }
            }else
            {
                DoSmallSplash();
            }
        } else if (c.gameObject.CompareTag("Boat")) {
            if (Player.Instance().playerState == Player.PlayerState.FishJump)     {
                // The fish counts as landed only if it is parented under this bobber.
                if (Player.GetFish() != null && Player.GetFish().transform.IsChildOf(transform)) {
                    Debug.Log("Yeeehaw!");
                    Player.AddFish(Player.GetFish());
                    Player.SetState(Player.PlayerState.Idle);
                }
            }
        }
        // Runs after either branch and also for contacts with other objects.
        if (Player.playerState == Player.PlayerState.Reeling || Player.playerState == Player.PlayerState.Waiting)
        { // don't let bobber get dragged below the line when reeling
            Vector3 pos = transform.position;
            pos.y = 0;
            transform.position = pos;
        }
    }

    void OnCollisionExit(Collision c)
    {
        if (c.gameObject.tag == "Environment")
        {
            // Ripples are stopped only after the first splash, so leaving the water before
            // touching down has no effect on them.
            onWater = false;
            if (splashed)
            {
                idleRipples.Stop();
                movingRipples.Stop();
            }
        }
    }

    public void SetPlayer(Player p)
    {
        myPlayer = p;
        myPlayer.onPlayerStateChanged += OnPlayerStateChanged;
    }

    public void SetBiting()
    {
        myPlayer.NotifyFishBiting();
        Bobber_Model.gameObject.SetActive(false);

        // Passes the current state as both old and new to re-run the switch and refresh the
        // particles after the model is hidden.
        OnPlayerStateChanged(myPlayer.playerState, myPlayer.playerState);
    }

    public void LostFish()
    {
        Bobber_Model.gameObject.SetActive(true);
    }

    public Player GetPlayer()
    {
        return myPlayer;
    }

    void OnDestroy() {
        if (myPlayer) {
            myPlayer.onPlayerStateChanged -= OnPlayerStateChanged;
        }
    }

    public void DoLaunch(Vector3 force)    {
        Debug.Log("DoLaunch: " + force.magnitude);
        Rigidbody body = GetComponent<Rigidbody>();
        // Replaces the current velocity outright, so the launch does not depend on earlier motion
        // or mass.
        body.velocity = force;
    }

    public void DoSmallSplash()    {
        // A splash at t=3.0 blocks further small splashes until just after t=3.75.
        if (Time.time > smallSplashDebounce)        {
            smallSplashDebounce = Time.time + 0.75f;
            smallSplash.Play();
        }
    }
}
