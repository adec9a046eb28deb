/*
 * Runs one fish as a per-frame state machine that does nothing until Init has been called. It
 * wanders near its spawn point and becomes Attracted while a bobber's trigger overlaps it,
 * provided the player is Reeling or Waiting and holds no fish. It then swims to the bobber and
 * bites. Once ReelingIn, it rides on the bobber's fish model and, if large enough, jumps at
 * random. State is shared with the Player singleton, whose state-change event it follows, and with
 * the Bobber held in target. Lost lasts 10 seconds before the fish wanders again.
 */
using System.Collections;
using UnityStandardAssets.ImageEffects;
using UnityEngine;

public class Fish : MonoBehaviour {
    public enum FishState {
        Hidden, Wandering, Attracted, Lost, ReelingIn, Jumping, Biting
    }
    /// <summary>
    /// Starts at Hidden, the first enum member, unless set otherwise in the Inspector.
    /// </summary>
    public FishState state;


    public GameObject SurfaceCircle;
    public int fishScore;

    public float swimSpeed = 0.001f;
    public float playerRange = 25f;

    public float FishLength;
    public AudioClip FishLost;
    public GameObject fishModel;

    public float jumpChance = 0.5f;

    private float surfaceCircleSize;

    private float LostTimer;
    private string fishTypeName;

    private Bobber target;
    private Vector3 targetPosition;
    private bool isInitialized;

    /// <summary>
    /// Set by FishSpawner.Start before any Init call, and used as the divisor in FishLengthPct.
    /// </summary>
    public static float FISH_LENGTH_MAX;
    private Vector3 originalSpawnPosition;

    /// <summary>
    /// Example: a length of 30 against a maximum of 60 gives 0.5, which drives model scale, tint
    /// and whether the fish jumps.
    /// </summary>
    public float FishLengthPct {
        get {
            return this.FishLength / FISH_LENGTH_MAX;
        }
    }

    public void Init(string name, float length) {
        this.originalSpawnPosition = transform.position;
        FishLength = length;
        // Rounds to one decimal place: 23.44 becomes 234.4, then 234, then 23.4, which gives a
        // score of 23.
        FishLength = Mathf.RoundToInt(FishLength * 10f) / 10f;
        fishScore = Mathf.RoundToInt(FishLength);
        // Short fish still score at least 10, so a length of 7.2 scores 10.
        if(fishScore < 10) {
            fishScore = 10;
        }

        fishTypeName = name;
        targetPosition = transform.position;
        isInitialized = true;

        // size
        fishModel.transform.localScale = 3f * Vector3.one * FishLengthPct;
        // The SurfaceCircle tint shades from yellow for small fish to red for fish at the maximum
        // length.
        Renderer fishRenderer = SurfaceCircle.GetComponent<Renderer>();
        if (fishRenderer) {
            Color fishColor = Color.Lerp(Color.yellow, Color.red, FishLengthPct);
            fishRenderer.material.color = Color.red;
            fishRenderer.material.SetVector("_TintColor", fishColor);
        }
    }


    void Start() {
        // Subscribed here and removed in OnDestroy; that check skips the removal if the Player is
        // already gone.
        Player.Instance().onPlayerStateChanged += OnPlayerStateChanged;
    }

    void OnDestroy() {
        Player p = Player.Instance();
        if (p) {
            p.onPlayerStateChanged -= OnPlayerStateChanged;
        }
    }

    void Update() {
        if (!isInitialized) {
            return;
        }

        switch (state) {
            case FishState.Hidden:
                // CheckDistanceToPlayer returns true, so a Hidden fish turns Wandering on its
                // first initialised frame.
                if (CheckDistanceToPlayer()) {
                    SetState(FishState.Wandering);
                }
                else {
                    SurfaceCircle.SetActive(false);
                }
                break;

            case FishState.Wandering:
                if (CheckDistanceToPlayer()) {
                    // Vector3Equals compares squared distance, so 0.1 means closer than about 0.32
                    // units.
                    if (!Vector3Equals(transform.position, targetPosition, 0.1f)) {
                        // has not reach last destination
                        transform.position = Vector3.MoveTowards(transform.position, targetPosition, Time.deltaTime * swimSpeed);
                    }
                    else {
                        // new destination
                        targetPosition = originalSpawnPosition + Random.insideUnitSphere * 5f;
                        targetPosition.y = transform.position.y;
                    }
                }
                else {
                    SetState(FishState.Hidden);
                }
                break;

            case FishState.Attracted:
                Player player = FindObjectOfType<Player>();
                if (target) {
                    // This local variable shadows the field, so the wander destination survives
                    // the approach to the bobber.
                    Vector3 targetPosition = target.transform.position;
                    targetPosition.y = transform.position.y;
                    if (!Vector3Equals(transform.position, targetPosition, 0.01f)) {
                        transform.position = Vector3.MoveTowards(transform.position, targetPosition, Time.deltaTime * swimSpeed);
                    }
                    else {
                        // Once within 0.1 units, the player is told first, then Biting calls
                        // target.SetBiting.
                        player.NotifyFishBiting();
                        SetState(FishState.Biting);
                    }
                }
                else {
                    SetState(FishState.Wandering);
                }
                break;

            case FishState.Biting:
                break;

            case FishState.Lost:
                // LostTimer is set to the current time plus 10 seconds when Lost is entered.
                if (Time.timeSinceLevelLoad > LostTimer) {
                    SetState(FishState.Wandering);
                }
                break;

            case FishState.ReelingIn:
                if (this.target != null) {
                    SurfaceCircle.SetActive(false);
                    Vector3 tgtPosition = target.transform.position;
                    tgtPosition.y = transform.position.y;
                    // Keeps the fish at the bobber's horizontal position while keeping its own
                    // height.
                    transform.position = tgtPosition;
                }
                break;

            case FishState.Jumping:
                Rigidbody rb = target.GetComponent<Rigidbody>();
                // Counts as landed once the bobber is no longer rising and is at or below a height
                // of 0.2.
                bool landed = rb.velocity.y <= 0 && rb.transform.position.y <= 0.2f;
                if(landed)
                {
                    Player.Instance().SetState(Player.PlayerState.FishOn);
                    // Re-entering ReelingIn re-parents the fish and, for large fish, starts a
                    // fresh DoRandomJumps loop, because the previous loop ended when the state
                    // left ReelingIn.
                    SetState(FishState.ReelingIn);
                    target.Bobber_Model.gameObject.SetActive(false);
                    fishModel.SetActive(false);                    
                    target.DoSmallSplash();
                    // Freezing the bobber's rotation stops the tumble of a fling once it has landed.
                    target.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
                    target.transform.rotation = Quaternion.identity;
                }
                break;
        }
    }

    private bool CheckDistanceToPlayer() {
        return true;
    }

    private bool Vector3Equals(Vector3 a, Vector3 b, float p)
    {
        // p is compared with the squared distance, so a threshold of 0.01 means a distance of 0.1.
        return Vector3.SqrMagnitude(a - b) < p;
    }

    /// <summary>
    /// Stores the state first, then runs entry actions; Hidden, Attracted and Jumping have none.
    /// </summary>
    public void SetState(FishState newState) {
        state = newState;
        switch(newState) {
            case FishState.Lost:
                LostTimer = Time.timeSinceLevelLoad + 10;
                // The sound plays from the AudioSource on the root of the main camera's hierarchy.
                AudioSource audio = Camera.main.transform.root.GetComponent<AudioSource>();
                audio.clip = FishLost;
                audio.Play();
                SurfaceCircle.SetActive(false);
                break;

            case FishState.Biting:
                target.SetBiting();
                SurfaceCircle.SetActive(false);
                break;

            case FishState.Wandering:
                SurfaceCircle.SetActive(true);
                break;

            case FishState.ReelingIn:
                // With worldPositionStays false, the fish is attached and then zeroed so it sits
                // exactly on the bobber's fish model.
                transform.SetParent(target.FishModel.transform, false);
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.identity;
                // Only fish longer than a third of the maximum jump; with a maximum of 60, that
                // means longer than 19.8.
                if(FishLengthPct > 0.33f) {
                    StartCoroutine(DoRandomJumps());
                }
                break;
        }
    }

    private IEnumerator DoRandomJumps() {
        while(state == FishState.ReelingIn) {
            yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 5f));
            // The state is checked again after the wait because the catch may have ended
            // meanwhile; with a jumpChance of 0.5, about half of the waits lead to a jump.
            if(state == FishState.ReelingIn && Random.Range(0f, 1f) < jumpChance) {
                DoJump();
            }
        }
    }

    private void DoJump()
    {
        // The random direction is flipped into the upper hemisphere, lifted and scaled: (1,0,0)
        // becomes (1,0.7,0) and then (5,3.5,0).
        Vector3 jumpDirection = Random.onUnitSphere;
        if(jumpDirection.y < 0)
        {
            jumpDirection *= -1;
        }
        jumpDirection.y += 0.7f;
        jumpDirection *= 5f;

        fishModel.SetActive(true);
        target.DoLaunch(jumpDirection);

        target.Bobber_Model.gameObject.SetActive(true);
        Player.Instance().SetState(Player.PlayerState.FishJump);
        
        SetState(FishState.Jumping);
        // Points the fish model along the launch direction.
        fishModel.transform.rotation = Quaternion.LookRotation(jumpDirection.normalized);
    }

    private bool ValidStateForCircle() {
        return (state == FishState.Wandering || state == FishState.Attracted);
    }

    void OnTriggerEnter(Collider c) {
        CheckCollision(c);
    }

    void OnTriggerStay(Collider c) {
        CheckCollision(c);
    }

    void CheckCollision(Collider c) {
        // A fish that is lost, being reeled or already biting ignores bobbers.
        if (state == FishState.Lost) {
            return;
        }

        if(state == FishState.ReelingIn) {
            return;
        }

        if(state == FishState.Biting) {
            return; // you've already been caught
        }

        // Also called from OnTriggerStay, so a bobber already overlapping can attract the fish
        // once the player enters Reeling or Waiting.
        if (c.gameObject.tag == "Bobber") {
            Player player = c.gameObject.GetComponent<Bobber>().Player;
            if (player.playerState == Player.PlayerState.Reeling || player.playerState == Player.PlayerState.Waiting) {
                if (player.GetFish() == null) {
                    target = c.GetComponent<Bobber>();
                    SetState(FishState.Attracted);
                    player.SetFishAttracted(this);
                }
            }
        }
    }

    void OnTriggerExit(Collider c) {
        if (state == FishState.Attracted) {
            // In Attracted, target was set by CheckCollision before the state changed.
            if (c.gameObject == target.gameObject) {
                SetState(FishState.Wandering);
                target.Player.FishDisengaged(this);
                target = null;
            }
        }
    }

    public void Escaped() {
        SetState(FishState.Lost);
    }

    public string GetName() {
        return fishTypeName;
    }

    public void OnPlayerStateChanged(Player.PlayerState oldState, Player.PlayerState newState) {
        switch (newState) {
            case Player.PlayerState.FishOn:
                // During a catch, fish with no bobber hide their circles.
                if (!target) {
                    SurfaceCircle.SetActive(false);
                }
                break;
            case Player.PlayerState.Idle:
                // Back at Idle, circles reappear only for fish that are Wandering or Attracted.
                SurfaceCircle.SetActive(CheckDistanceToPlayer() && ValidStateForCircle());
                break;
            case Player.PlayerState.FinalReel:
                // Only the hooked fish shows its model, but every fish resets its model's
                // rotation.
                if (Player.Instance().GetFish() == this) {
                    fishModel.SetActive(true);
                }
                fishModel.transform.localRotation = Quaternion.identity;
                break;
        }
    }
}
