/*
 * Runs the angler's fishing loop as a state machine. Update reads mouse input for the current
 * PlayerState. SetState runs the leave action of the old state and the enter action of the new
 * one, then raises onPlayerStateChanged. Casting spawns the bobber, which most later states steer
 * through PivotRod, DoTug and ReelInLine. Coroutines such as WaitForTug, DoFishBitingSequence,
 * DoFinalReel and TeleportPlayer move the machine on once their waits end. Fish code feeds in
 * through SetFishAttracted, NotifyFishBiting, SetFishOn and FishDisengaged, which share the myFish
 * field, and AddFish scores a landed catch.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class Player : MonoBehaviour {

	/// <summary>
	/// Start moves the machine out of Uninitialized into Idle. FinalReel and Teleporting have no
	/// input handling in Update and are left only when their coroutines finish.
	/// </summary>
	public enum PlayerState
	{
		Uninitialized,
		Idle,
		WindUp,
		Casting,
		Waiting,
		Reeling,
		TugDebounce,
		FishBiting,
		FishOn,
		FishJump,
		Fighting,
		FinalReel,
		Teleporting
	}

	public GameManager gameManager;

	/// <summary>
	/// Accumulated camera pitch in degrees, kept within -60 to 60 and applied negated as the local
	/// x angle.
	/// </summary>
	public float rotationX;

	/// <summary>
	/// True from Casting until Idle or FinalReel; while it is set, Update turns the player toward
	/// the bobber instead of following the mouse.
	/// </summary>
	bool cameraLocked;

	/// <summary>
	/// Seconds of holding the button that take CastCharge from 0 to MaxCastCharge.
	/// </summary>
	public float CastChargeTime;
	public float CastCharge;

	// how much you want to rotate from side to side
	public float sensitivityX = 15F;
	// how much you want to rotate up and down
	public float sensitivityY = 15F;

	/// <summary>
	/// CastBobber clamps the charge into this range, so even a very short click casts with
	/// MinCastCharge.
	/// </summary>
	public float MaxCastCharge = 30;
	public float MinCastCharge = 10;

	public float reelForce = 0.5f;
	public float tugSensitivity = 10;
	public float tugForce = 15f;
	/// <summary>
	/// tugMinimumForce is the smoothed mouse speed a flick must exceed in PivotRod; tugMaximumForce
	/// caps the launch force in DoTug.
	/// </summary>
	public float tugMinimumForce = 5;
	public float tugMaximumForce = 10;

	public int totalScore = 0;

	// movement and rotation
	public Transform BobberPointer;
	public Camera rodCamera;
	public FishingLine myLine;
	public Transform PitchPivot;
	public Transform YawPivot;

	//bobber prefab
	public Bobber CastingBobber;
	public GameObject BobberGraphic;
	/// <summary>
	/// Null until the first cast; CastBobber replaces it, and the states from Casting on use it
	/// without a null check.
	/// </summary>
	Bobber myBobber;

	/// <summary>
	/// Rod pivot angles that PivotRod accumulates from mouse input; entering FinalReel resets both
	/// to zero.
	/// </summary>
	float pitchX;
	float yawY;

	AudioSource audioSRC;
	/// <summary>
	/// Level-clock time before which TugDebounce may not end; DoTug sets it one second ahead.
	/// </summary>
	float tugTimer;

	public Image TeleportFader;

	/// <summary>
	/// Cached pull of the hooked fish, recomputed once timeSinceLevelLoad passes fightTimer.
	/// </summary>
	float fightTimer;
	Vector3 fightDirection;

	public AudioClip snd_FishHooked;
	public AudioClip snd_FishCaught;
	public AudioClip snd_FishBiting;

	public AudioClip defaultMusic;
	public AudioClip fishOnLineMusic;

	public AudioSource musicAudioSource;
	/// <summary>
	/// Once set, these stop the Waiting hint and the FishJump hint from being shown again.
	/// </summary>
	bool didTug;
	bool didJumpTug;

	public List<Fish> caughtFish;

	public PlayerState playerState = PlayerState.Uninitialized;

	public delegate void FishCaught(Fish fish);

	/// <summary>
	/// Because of the empty delegate, raising these events with no subscribers does not throw.
	/// </summary>
	public event FishCaught onFishCaught = delegate { };

	/// <summary>
	/// The fish currently attracted to or hooked on the bobber; SetFishAttracted sets it, and
	/// FishDisengaged, LostFish and AddFish clear it.
	/// </summary>
	Fish myFish;

	public delegate void PlayerStateChanged(PlayerState oldState, PlayerState newState);

	public event PlayerStateChanged onPlayerStateChanged = delegate { };

	public delegate void FishBiting(bool biting, float ringScale);

	public event FishBiting onFishBiting = delegate { };

	/// <summary>
	/// Found in Start and read by Update and PivotRod for the pause check; TeleportPlayer uses the
	/// assigned gameManager field instead.
	/// </summary>
	GameManager GM;
	static Player instance;

	/// <summary>
	/// Smoothed mouse delta and the line length from the previous PivotRod call; together they
	/// detect a flick.
	/// </summary>
	Vector2 mouseMoveBlended = Vector2.zero;
	float lastLineDistance = 0;

    /// <summary>
    /// Looks the Player up on first use and caches it. Unity's object truth test treats a destroyed
    /// instance as missing, so it is looked up again.
    /// </summary>
    public static Player Instance()
    {
        if (!instance)
        {
            instance = FindObjectOfType<Player>();
        }

        return instance;
    }

    /// <summary>
    /// The line is aimed at the resting bobber graphic before the first SetState, and GM must be
    /// found here because Update reads it every frame.
    /// </summary>
    void Start () {
		caughtFish = new List<Fish>();
		myLine.SetTarget(BobberGraphic.transform);
		GM = FindObjectOfType<GameManager>();

		audioSRC = transform.root.GetComponent<AudioSource>();

		SetState(PlayerState.Idle);
	}

	void Update () {
		switch (playerState)
		{
			case PlayerState.Idle:
				//spawn bobber
				if (Input.GetMouseButtonDown(0))
				{
					SetState(PlayerState.WindUp);
				}
				else if (Input.GetMouseButtonDown(1))
				{
					SetState(PlayerState.Teleporting);
				}
				break;

			case PlayerState.WindUp:
				// With CastChargeTime 2 and MaxCastCharge 30, chargeHelper is 0.5 and the charge
				// grows by 15 per second, reaching the cap after 2 seconds.
				float chargeHelper = ( 1 / CastChargeTime);

				//"time.deltatime" measures the amount of time that has passed since the computer last loaded the screen. this allows our game to play by the clock, not by the frame rate
				CastCharge += Time.deltaTime * chargeHelper * MaxCastCharge;
				CastCharge = Mathf.Clamp(CastCharge, 0, MaxCastCharge);

				if (!Input.GetMouseButton(0))
				{
					SetState(PlayerState.Casting);
					//fire bobber
				}

				break;

			case PlayerState.Casting:
				PivotRod();
				//add air friction
				if (Input.GetMouseButton(0))
				{
					// Holding the button in flight damps only the horizontal speed and leaves
					// gravity alone. At 60 frames per second each frame keeps about 83 percent, so
					// the cast lands shorter.
					Vector3 c = myBobber.rigidBody.velocity;
					c *= (1 - (Time.deltaTime * 10));
					c.y = myBobber.rigidBody.velocity.y;
					myBobber.rigidBody.velocity = c;
				}

				break;

			case PlayerState.Waiting:
				PivotRod();

				if (Input.GetMouseButton(0))
				{
					SetState(PlayerState.Reeling);
				}
				break;

			case PlayerState.Reeling:
				PivotRod();
				if (!Input.GetMouseButton(0))
				{
					SetState(PlayerState.Waiting);
				}

				// Runs even on the frame the button is released, and may switch straight to
				// FinalReel once the bobber is close.
				ReelInLine();

				break;

			// Left only when WaitForTug finishes.
			case PlayerState.TugDebounce:
				PivotRod();
				break;

			// Left either by a tug in DoTug, which sets the hook, or when DoFishBitingSequence
			// runs out.
			case PlayerState.FishBiting:
				PivotRod();
				// wait for player to tug or for fish to swim away
				break;

			case PlayerState.FishOn:
				PivotRod();

				if (Input.GetMouseButton(0))
				{
					SetState(PlayerState.Fighting);
				}

				//Add a random swaying direction to the bobber while fish on, to simulate the fish pulling
                Vector3 fishFightVec = GetFishFightingVector();
				myBobber.GetComponent<Rigidbody>().velocity = fishFightVec;

				break;

			case PlayerState.FishJump:
				PivotRod();
				break;

			case PlayerState.Fighting:
				PivotRod();

				if (!Input.GetMouseButton(0))
				{
					SetState(PlayerState.FishOn);
				}

				ReelInLine();

				break;
			case PlayerState.FinalReel:
				break;
		}


		if (GM.gameState != GameManager.GameState.Paused && GM.gameState != GameManager.GameState.Ended)
		{
			//Camera follow mouse movement:
			if (cameraLocked)
			{
				rotationX = -transform.localEulerAngles.x;
                Vector3 dirPoint = myBobber.transform.position;
                // During the cast the view aims at the point the bobber will reach in one second
                // at its current velocity.
                if (playerState == PlayerState.Casting)
                    dirPoint = dirPoint + myBobber.GetComponent<Rigidbody>().velocity * 1;

				Quaternion rotTarget = Quaternion.LookRotation(dirPoint - transform.position);
				// An easing factor of deltaTime times 3 covers about 5 percent of the remaining
				// turn per frame at 60 frames per second.
				transform.rotation = Quaternion.Slerp(transform.rotation, rotTarget, Time.deltaTime * 3);
				// Returning here skips mouse look, so the rod pivot angles PivotRod set this frame
				// stay in place.
				return;
			}

			if (playerState != PlayerState.FinalReel)
			{
				float rotationY = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;
				rotationX += Input.GetAxis("Mouse Y") * sensitivityY;
				rotationX = Mathf.Clamp(rotationX, -60, 60);

				transform.localEulerAngles = new Vector3(-rotationX, rotationY, 0);

				// Zeroing the pivots overrides the angles PivotRod set earlier in the frame, so
				// those angles show only while the camera is locked; pitchX and yawY still keep
				// accumulating.
				PitchPivot.localEulerAngles = Vector3.zero;
				YawPivot.localEulerAngles = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// Steers the bobber by setting its velocity: reelForce toward the point below the rod tip at
	/// height zero, plus the fish's pull from GetFishFightingVector. With reelForce 0.5 and no
	/// fish, the bobber moves at 0.5 units per second. Once it is within 4 units of the player, the
	/// state becomes FinalReel.
	/// </summary>
	public void ReelInLine()
	{
		Vector3 target = myLine.transform.position;
		target.y = 0;
		Vector3 dir = target - myBobber.transform.position;

		dir = dir.normalized * reelForce;

        dir += GetFishFightingVector();

		myBobber.GetComponent<Rigidbody>().velocity = dir;

		Vector3 playerPosCompare = transform.position;
		// Matching the heights makes the 4-unit check a horizontal distance.
		playerPosCompare.y = myBobber.transform.position.y;
		if (Vector3.Distance(playerPosCompare, myBobber.transform.position) < 4f)
		{
			SetState(PlayerState.FinalReel);
		}

	}
    /// <summary>
    /// Returns zero unless a fish is held and the state is FishOn or Fighting. Otherwise it returns
    /// a cached pull that is renewed every 0.75 to 2 seconds.
    /// </summary>
    public Vector3 GetFishFightingVector()
    {
        
		//check for if we have a fish on the line, if we do apply pull forces (implies Fighting or Fish On state)
		if (myFish != null && (playerState == PlayerState.FishOn || playerState == PlayerState.Fighting))
		{
			if (Time.timeSinceLevelLoad > fightTimer)
			{
                // With reelForce 0.5, the strength runs from 1 at a length fraction of 0 down to
                // 0.75 at a fraction of 1.
                float fight_Force = Mathf.Lerp(1, reelForce*1.5f, myFish.FishLengthPct);

				Vector3 fightDir = myFish.transform.position - Camera.main.transform.position;
				fightDir.y = 0;
				fightDir.Normalize();

				// A random point in the unit sphere plus 0.8 times the flat direction from the
				// camera to the fish, flattened and normalised, gives a wobble biased away from
				// the player.
				fightDirection = UnityEngine.Random.insideUnitSphere + fightDir * 0.8f;
				fightDirection.y = 0;
				fightDirection.Normalize();

                fightDirection *= fight_Force;

				fightTimer = Time.timeSinceLevelLoad + UnityEngine.Random.Range(0.75f, 2);
			}

            return fightDirection;
		}
        return Vector3.zero;
    }

	/// <summary>
	/// Turns the rod pivots with the mouse, within -30 to 50 degrees of pitch and -50 to 50 of yaw.
	/// It then checks for a flick: the smoothed mouse speed must exceed tugMinimumForce while the
	/// line is longer than on the previous call. Nothing happens while the game is paused or ended.
	/// </summary>
	public void PivotRod()
	{
		if (GM.gameState != GameManager.GameState.Paused && GM.gameState != GameManager.GameState.Ended)
		{
			float x = Input.GetAxis("Mouse Y");
			float y = Input.GetAxis("Mouse X");

			//Rod Animation:
			pitchX -= x;
			pitchX = Mathf.Clamp(pitchX, -30, 50);
			PitchPivot.localEulerAngles = new Vector3(pitchX, 0, 0);

			//rod pitches with mouse y, yaws with mouse x
			yawY += y;
			yawY = Mathf.Clamp(yawY, -50, 50);
			YawPivot.localEulerAngles = new Vector3(0, yawY, 0);

			//Jumping mouse input determinator
			//  Looking for an increase in line distance with a jump in mouse movement to count as a trigger for tugging the line
			float currentLineDistance = (myLine.target.position - myLine.transform.position).magnitude;
			bool isDistanceIncreasing = currentLineDistance > lastLineDistance;
			lastLineDistance = currentLineDistance;
			Vector2 currMouseInput = new Vector2(x, y);
			// At 60 frames per second blendPct is about 0.83, so each frame takes in about 17
			// percent of the new mouse delta.
			float blendPct = 1 - (Time.deltaTime * 10);
			mouseMoveBlended = (mouseMoveBlended * blendPct) + (currMouseInput * (1 - blendPct));
			// No tug can happen during TugDebounce, FishOn or Fighting. In states DoTug has no
			// branch for, such as Casting, the call only renews tugTimer and didTug.
			if (mouseMoveBlended.magnitude > tugMinimumForce && isDistanceIncreasing && playerState != PlayerState.TugDebounce && playerState != PlayerState.FishOn && playerState != PlayerState.Fighting)
			{
				DoTug(mouseMoveBlended.magnitude * 1.5f);
			}
		}
	}

	/// <summary>
	/// Turns a flick into an action that depends on the state: it sets the hook while FishBiting,
	/// launches the bobber back while Waiting or Reeling, or flings a jumping fish.
	/// </summary>
	void DoTug(float pullInputForce)
	{
		tugTimer = Time.timeSinceLevelLoad + 1;
		didTug = true;

		float pullForce = tugForce * pullInputForce;
		// With the default values, any flick past the threshold is capped: a smoothed speed of 5
		// gives an input of 7.5 and a force of 112.5, which is cut to tugMaximumForce 10.
		pullForce = Mathf.Min(pullForce, tugMaximumForce);
		Vector3 pullDirection = (myLine.transform.position - myBobber.transform.position).normalized * pullForce;

		bool didSetHook = playerState == PlayerState.FishBiting;

		// Setting the hook moves straight to Fighting, which ends DoFishBitingSequence's wait
		// before it can declare the fish lost.
		if (didSetHook)
		{
			myFish.SetState(Fish.FishState.ReelingIn);

			SetState(PlayerState.Fighting);
			FindObjectOfType<UIManager>().ShowMessage("Hold left mouse to reel!", 3);
			return;
		}

		if (playerState == PlayerState.Reeling || playerState == PlayerState.Waiting)
		{
			// The launch gets at least 6 units of upward force, and TugDebounce then waits for
			// tugTimer and for the bobber to land.
			pullDirection.y = Mathf.Max(pullDirection.y, 6);
			myBobber.DoLaunch(pullDirection);
			SetState(PlayerState.TugDebounce);
			return;
		}
		else if (playerState == PlayerState.FishJump)
		{
			didJumpTug = true;
			// A jumping fish is flung toward the camera rather than the rod tip, at 75 percent
			// strength. Freeing the constraints and applying a force 2 units above the bobber let
			// it tumble, and the state is not changed here.
			pullDirection = (Camera.main.transform.position - myBobber.transform.position).normalized * pullForce;
			pullDirection.y = Mathf.Max(pullDirection.y, 6);
			myBobber.DoLaunch(pullDirection * 0.75f);

			myBobber.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
			myBobber.GetComponent<Rigidbody>().AddForceAtPosition(pullDirection.normalized * 2f, myBobber.transform.position + Vector3.up * 2);
		}
	}

	/// <summary>
	/// Runs the leave action of the current state, stores the new state, runs its enter action,
	/// then raises onPlayerStateChanged with both. Setting the same state again runs both actions
	/// again.
	/// </summary>
	public void SetState(PlayerState newState)
	{
		PlayerState oldState = playerState;

		switch (playerState)
		{
			case PlayerState.Idle:
				break;
			case PlayerState.WindUp:
				// The resting bobber graphic hides once the cast begins; entering Idle shows it
				// again.
				BobberGraphic.SetActive(false);
				break;
			case PlayerState.Casting:
				myLine.GetComponent<AudioSource>().Stop();
				break;
			case PlayerState.Waiting:
				break;
			case PlayerState.Reeling:
				// Reeling and Fighting share the AudioSource on this object, so each stops it on
				// leaving and starts it on entry only if it is silent.
				if (GetComponent<AudioSource>().isPlaying) 
				{
					GetComponent<AudioSource>().Stop();
				}
				break;
			case PlayerState.TugDebounce:
				break;
			case PlayerState.FishOn:
				break;
			case PlayerState.FishJump:
				if (!didJumpTug)
				{
					// Shown only when the player did not flick during the jump.
					FindObjectOfType<UIManager>().ShowMessage("Flick the rod to fling the fish towards you when it jumps!", 5);
				}
				break;
			case PlayerState.Fighting:
				if (GetComponent<AudioSource>().isPlaying)
				{
					GetComponent<AudioSource>().Stop();
				}
				break;
			case PlayerState.FinalReel:
				break;
            case PlayerState.Teleporting:
                break;

		}

		playerState = newState;

		switch (playerState)
		{
			case PlayerState.Idle:
				cameraLocked = false;
				// Entering Idle unlocks the camera, clears the charge, aims the line at the
				// resting graphic and resets the field of view.
				CastCharge = 0;

				BobberGraphic.SetActive(true);

				myLine.SetTarget(BobberGraphic.transform);
				SetTargetFov(FOV_DEFAULT);

                // The clip is swapped only when it differs, so returning to Idle does not restart
                // music that is already playing.
                if (musicAudioSource.clip != defaultMusic)
                {
                    musicAudioSource.clip = defaultMusic;
                    musicAudioSource.Play();
                }
				break;

			case PlayerState.WindUp:
				break;

			case PlayerState.Casting:
				myLine.GetComponent<AudioSource>().Play();
				cameraLocked = true;
				// CastBobber creates myBobber here, which makes it available to every later state.
				CastBobber();
				SetTargetFov(FOV_CAST);
				break;

			case PlayerState.Waiting:
				SetTargetFov(FOV_REELING);

				// The control hint keeps showing until the first tug.
				if (!didTug)
				{
					FindObjectOfType<UIManager>().ShowMessage("Controls:\n Flick mouse = tug the bobber.\n Hold Mouse Button = reel slowly", 8);
				}
				break;

			case PlayerState.Reeling:
				SetTargetFov(FOV_REELING);

                if (!GetComponent<AudioSource>().isPlaying)
                {
                    GetComponent<AudioSource>().Play();
                }
				break;

			case PlayerState.TugDebounce:
				// DoTug set tugTimer just before this state was entered.
				StartCoroutine(WaitForTug(tugTimer));
				break;

			case PlayerState.FishOn:
				break;

			case PlayerState.Fighting:

				if (!GetComponent<AudioSource>().isPlaying)
				{
					GetComponent<AudioSource>().Play();
				}

                if (musicAudioSource.clip != fishOnLineMusic)
                {
                    musicAudioSource.clip = fishOnLineMusic;
                    musicAudioSource.Play();
                }
				break;

			case PlayerState.FinalReel:
				cameraLocked = false;
				pitchX = yawY = 0;

				// Made kinematic so the physics engine does not fight the scripted move in
				// DoFinalReel.
				myBobber.GetComponent<Rigidbody>().isKinematic = true;
				StartCoroutine(DoFinalReel());
				break;

            case PlayerState.Teleporting:
                StartCoroutine(TeleportPlayer());
                break;
		}

		onPlayerStateChanged(oldState, playerState);

	}

    /// <summary>
    /// Clamps the charge, spawns the bobber 1 unit above the main camera, points the line at its
    /// model, and pushes it along BobberPointer's forward axis with a force equal to the charge. A
    /// charge of 30 therefore pushes three times as hard as 10.
    /// </summary>
    void CastBobber()
    {
        CastCharge = Mathf.Clamp(CastCharge, MinCastCharge, MaxCastCharge);
        Vector3 forceVec = BobberPointer.forward * CastCharge;

        Vector3 castPosition = Camera.main.transform.position;
        castPosition.y += 1.0f;

        myBobber = Instantiate<Bobber>(CastingBobber, castPosition, Quaternion.identity);

        myBobber.SetPlayer(this);
        myLine.SetTarget(myBobber.Bobber_Model.transform);

        myBobber.GetComponent<Rigidbody>().AddForce(forceVec);
    }

    /// <summary>
    /// p bounds the squared distance, so 0.01 means within 0.1 units.
    /// </summary>
    bool Vector3Equals(Vector3 a, Vector3 b, float p) {
        return (a - b).sqrMagnitude < p;
    }

    /// <summary>
    /// Records a catch: removes any bobber left, stores the fish, raises onFishCaught, plays a
    /// sound, adds the fish's score and spawns two new fish. The fish hidden and cleared at the end
    /// is myFish, not the parameter.
    /// </summary>
    public void AddFish(Fish addedFish)
    {
		if (myBobber != null)
			Destroy(myBobber.gameObject);
		
		caughtFish.Add(addedFish);

		onFishCaught(addedFish);
		audioSRC.PlayOneShot(snd_FishCaught);

		totalScore += addedFish.fishScore;

		//Respawn 2 lost fish
		FindObjectOfType<FishSpawner>().SpawnFish();
		FindObjectOfType<FishSpawner>().SpawnFish();

		myFish.gameObject.SetActive(false);
		myFish = null;
	}

	public int GetTotalFish()
	{
		return caughtFish.Count;
	}
	#region prefabMovement
	/// <summary>
	/// Blends a local rotation from its starting value toward the target over interpolationTime
	/// seconds, one step per frame.
	/// </summary>
	IEnumerator LerpRotation(Transform t, float interpolationTime, Quaternion targetLocalRotation)
	{
		Quaternion startRotation = t.localRotation;

		for (float counter = 0; counter <= interpolationTime; counter += Time.deltaTime)
		{
			float percentage = counter / interpolationTime;
			percentage = Mathf.Min(percentage, 1);
			t.localRotation = Quaternion.Lerp(startRotation, targetLocalRotation, percentage);
			yield return null;
		}
	}

	/// <summary>
	/// Ends only when the level clock passes endTime and the bobber is on the water. It then goes
	/// to FishOn if a fish is attracted, else to Waiting.
	/// </summary>
	public IEnumerator WaitForTug(float endTime)
	{

		while (Time.timeSinceLevelLoad < endTime || !myBobber.IsOnWater)
		{
			yield return null;
		}

		if (myFish != null)
		{
			SetState(PlayerState.FishOn);
		}

		else
		{
			SetState(PlayerState.Waiting);
		}
	}

    /// <summary>
    /// Casts a ray through the screen centre and, on a hit, moves the root there at its current
    /// height. The move costs the distance divided by 10 in round time, so 30 units costs 3. It
    /// happens only if ReduceTime returns true, and is wrapped in half-second fades to black and
    /// back. Idle follows whether or not a move happened.
    /// </summary>
    public IEnumerator TeleportPlayer()
    {
        Ray teleportRay = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
        RaycastHit hit = new RaycastHit();

        if (Physics.Raycast(teleportRay, out hit))
        {
            Vector3 teleportPosition = hit.point;
            teleportPosition.y = transform.root.position.y;

            float teleportDistance = Vector3.Distance(transform.position, teleportPosition);
            bool timeRemoved = gameManager.ReduceTime(teleportDistance / 10);
            if (timeRemoved)
            {
                yield return StartCoroutine(Fade(TeleportFader, Color.black, 0.5f));
                
                transform.root.position = teleportPosition;

                yield return StartCoroutine(Fade(TeleportFader, Color.clear, 0.5f));
            }
        }
        
        SetState(PlayerState.Idle);
    }

    /// <summary>
    /// The loop stops once the colour equals fadeTo, which Color.Lerp's clamped fraction produces
    /// after duration seconds.
    /// </summary>
    public IEnumerator Fade(Image img, Color fadeTo, float duration)
    {
        Color fadeFrom = img.color;
        float fadeStart = Time.timeSinceLevelLoad;
        while (img.color != fadeTo)
        {
            // Blends from the starting colour over duration seconds, reaching fadeTo at the end.
            img.color = Color.Lerp(fadeFrom, fadeTo, (Time.timeSinceLevelLoad - fadeStart) / duration);
            yield return null;
        }
    }

    /// <summary>
    /// Moves at movementSpeed units per second until within 0.1 units, following the target if it
    /// moves.
    /// </summary>
    public IEnumerator MoveToTransform(Transform mover, Transform target, float movementSpeed)
    {
        while (!Vector3Equals(mover.position, target.position, 0.01f))
		{
			mover.position = UnityEngine.Vector3.MoveTowards(mover.position, target.position, Time.deltaTime * movementSpeed);
			yield return null;
		}
	}

	/// <summary>
	/// The two rod rotations run alongside, while the bobber's move to the rod tip at 3 units per
	/// second is awaited. Only then is the bobber destroyed, any held fish added and Idle entered.
	/// </summary>
	public IEnumerator DoFinalReel()
	{
		//move rod to default pos
		StartCoroutine(LerpRotation(PitchPivot.transform, 0.5f, Quaternion.identity));
		StartCoroutine(LerpRotation(YawPivot.transform, 0.5f, Quaternion.identity));

		//move fish or bobber to rod tip
		yield return StartCoroutine(MoveToTransform(myBobber.transform, myLine.transform, 3.0f));


		Destroy(myBobber.gameObject);

		if (myFish != null)
		{
			AddFish(myFish);
		}

		SetState(PlayerState.Idle);
	}
	#endregion

	public void SetFishAttracted(Fish fish)
	{
		myFish = fish;
	}

	/// <summary>
	/// Plays the hook sound and enters FishOn.
	/// </summary>
	public void SetFishOn(Fish f)
	{
		audioSRC.PlayOneShot(snd_FishHooked);
		SetState(PlayerState.FishOn);
	}
	public Fish GetFish()
	{
		return myFish;
	}

	/// <summary>
	/// Opens a one-second window to set the hook, shown by the shrinking ring that
	/// DoFishBitingSequence drives.
	/// </summary>
	public void NotifyFishBiting()
	{
		FindObjectOfType<UIManager>().ShowMessage("Set the hook! (flick the mouse)", 2.0f);
		SetState(PlayerState.FishBiting);
		SetTargetFov(FOV_BITING);

		audioSRC.PlayOneShot(snd_FishBiting);
		StartCoroutine(DoFishBitingSequence());
	}

	public void FishDisengaged(Fish f)
	{
		// Clears myFish only if it is this fish, so another fish leaving does not drop the held
		// one.
		if (myFish == f)
		{
			myFish = null;
		}
	}

	/// <summary>
	/// Reports a ring scale falling from 1 to 0 over one second, stopping early if the state
	/// changes, then hides the ring. If the state is still FishBiting at the end, the fish is lost.
	/// </summary>
	IEnumerator DoFishBitingSequence () {
		float totalTime = 1.0f;

		float timeLeft = totalTime;

		while (timeLeft > 0 && playerState == PlayerState.FishBiting) {
			timeLeft -= Time.deltaTime;
			float pct = timeLeft / totalTime;

			//update ring scale display
			onFishBiting(true, pct);

			yield return null;
		}

		onFishBiting(false, 0);

		//fish lost :(
		if (playerState == PlayerState.FishBiting) {
			LostFish();
		}
	}

	/// <summary>
	/// Needs both myFish and myBobber to be set; it lets the fish escape, clears it and returns to
	/// Waiting with a hint.
	/// </summary>
	public void LostFish()
	{
		myFish.Escaped();
		myFish = null;

		myBobber.LostFish();
		SetState(PlayerState.Waiting);

		FindObjectOfType<UIManager>().ShowMessage("Fish lost!\n Flick the mouse up to set the hook next time!", 3);
	}
	#region fieldOfView

	/// <summary>
	/// Each call starts its own half-second blend of both cameras.
	/// </summary>
	public void SetTargetFov(float fov)
	{
        StartCoroutine(LerpCameraFov(fov));
    }

	private static float FOV_DEFAULT = 60;
	private static float FOV_CAST = 45;
	private static float FOV_BITING = 30;
	private static float FOV_REELING = 45;

    /// <summary>
    /// Each frame lerps from the current field of view rather than the starting one, with a
    /// fraction rising from 0 to 1 over 0.5 seconds. The change therefore eases in, and the last
    /// frame lands exactly on targetFov. The rod camera copies the main camera's value.
    /// </summary>
    IEnumerator LerpCameraFov (float targetFov) {

		float totalTime = 0.5f;

		float timeLeft = totalTime;
		while (timeLeft > 0) {
			timeLeft -= Time.deltaTime;
			float pct = 1 - (timeLeft / totalTime);
			pct = Mathf.Min(1, pct);
            Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, targetFov, pct);
            rodCamera.fieldOfView = Camera.main.fieldOfView;

			yield return null;
		}
	}
	#endregion
}
