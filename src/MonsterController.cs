/*
 * Drives a patrolling monster as a state machine run from Update. It idles and walks between
 * random waypoints, opens closed doors in its path, and checks every 0.2 s whether it sees, hears
 * or is lit by the player. A detection first plays a scream that starts the camera's
 * disorientation effect, then a chase that lasts while detections keep coming, and a close, clear
 * sighting becomes an attack. Set must be called before the first Update, and the public members
 * take noise volumes, stuns, flashlight changes and pauses.
 */
using System.Collections.Generic;

using UnityEngine;

public class MonsterController: MonoBehaviour
{
    enum State
    {
        Idle,

        Walk,

        Open,

        Stun,

        Chase,

        Scream,

        Attack
    }

   

    private State state;

    /// <summary>
    /// Patrol points given by Set; wayIndex cycles through them and wraps from the last back to 0.
    /// </summary>
    private List<Vector3> wayPositions;

    private int wayIndex;

   

    private Animator animator;

    private NavMeshAgent navMeshAgent;

    private int speedF, stunB, stunF, screamT;

    /// <summary>
    /// timer and timer2 change meaning by state: in Idle, Walk and Stun they add up frame time,
    /// while in Chase they hold realtimeSinceStartup stamps of the last detection and the last
    /// repath.
    /// </summary>
    private float timer, timer2, timerOpen, rangeWatchHearLightXZ, timeStun, timeScream, timeOpen = 0.2f;

    private OpenController openController;

    /// <summary>
    /// True for 30 s of real time after a scream ends; while set, a detection chases at once
    /// instead of screaming again.
    /// </summary>
    private bool charging;

    private float disableTime;

    private bool flashlightOff;


    public LayerMask maskWatch, maskLight, maskOpen;

    private MovementController movementController;

    private Transform playerTransform;

    [HideInInspector]
    public float stepVolumeN;

    /// <summary>
    /// stopObjects is the remaining path distance at which a walk ends, and rangeWatchHearLightY is
    /// the largest height gap that still counts as the same floor.
    /// </summary>
    private float timeIdle = 5, timeUnstuck = 10, stopObjects = 3, rangeWatchHearLightY = 5, rangeOpen = 2;

    private float rangeWatch;

    [HideInInspector]
    public float objectVolumeN;

    private bool inLight;

    private float timeStunChange = 0.5f, timeChase = 7.5f, timeChaseRepath = .2f, timeScreamCharge = 30;
    
    public float rangeAttack = 2;

    private float timerWatchHearLight, timeWatchHearLight = 0.2f, angleWatch = 30, rangeHear = 10, rangeHearObjects = 15;

    private AudioSource screamSource, stabSource;

    private float stabMinVolume = 0.4f, stabMaxVolume = 0.5f;

    private bool onOneFloor;

    private AudioSource mStepsSource;

    private AudioClip[] audios;

    private float stepMinVolume, stepMaxVolume;

    /// <summary>
    /// State to return to once a door met during Walk or Chase is open.
    /// </summary>
    private State stateDump;

    private float accuracy = 0.1f, moveStepLength = 1.25f;

    private float moveLength;

    private float speedMax;


    /// <summary>
    /// Shifts the realtime stamps by the time spent paused, so chase, repath and charge timing
    /// resume where they stopped; in other states timer adds frame time and is not shifted.
    /// </summary>
    public void Pause(bool pause)
    {
		if (pause)
			disableTime = Time.realtimeSinceStartup;
		else
		{
			float pauseTime = Time.realtimeSinceStartup - disableTime;

			timeScream += pauseTime;

			if (state == State.Chase || state == State.Scream)
			{
				timer += pauseTime;

				timer2 += pauseTime;
			}
		}
    }

    void NextWayIndex()
    {
		wayIndex++;

		if (wayIndex == wayPositions.Count)
			wayIndex = 0;
    }

    float rotateLength;

    float rotateStepLength = 90;

    float prevEulerAnglesY;

    /// <summary>
    /// Plays a step clip every 1.25 m moved, at a volume scaled by current speed over full agent
    /// speed, so half speed gives half of stepMaxVolume; while standing it instead adds up turning
    /// and plays a random-volume step every 90 degrees either way.
    /// </summary>
    private void PlayStepsSound()
    {
		if (onOneFloor == false)
			return;

		float speed = navMeshAgent.velocity.magnitude;

		if (speed > accuracy)
		{
			moveLength += speed * Time.deltaTime;

			if (moveLength > moveStepLength)
			{
				mStepsSource.PlayOneShot(audios[Random.Range(0, audios.Length)], stepMaxVolume * (speed / speedMax));

				moveLength = 0;
			}

            rotateLength = 0;
        }
		else
		{
			// DeltaAngle keeps each change within -180 to 180, so crossing 0/360 degrees does not
			// count as a near-full turn.
			rotateLength += Mathf.DeltaAngle(prevEulerAnglesY, transform.eulerAngles.y);

			if (Mathf.Abs(rotateLength) > rotateStepLength)
			{
				mStepsSource.PlayOneShot(audios[Random.Range(0, audios.Length)], Random.Range(stepMinVolume, stepMaxVolume));

				rotateLength = 0;
			}
		}
    }

    /// <summary>
    /// Checks for a door at most every 0.2 s with a 2 m ray from 2 m above the feet; a closed door
    /// stops the agent and enters Open. Returns true only when that happens.
    /// </summary>
    private bool _Open()
    {
		timerOpen += Time.deltaTime;

		if (timerOpen < timeOpen)
			return false;

		timerOpen = 0;

		RaycastHit hit;

		if (Physics.Raycast(transform.position + 2 * Vector3.up, transform.forward, out hit, rangeOpen, maskOpen))
		{

			Transform trans = hit.transform;

			if (trans.CompareTag("Interactable"))
			{
				openController = trans.GetComponent<OpenController>();

				if (openController.door && openController.opened == false)
				{
					navMeshAgent.Stop();

					stateDump = state;

					state = State.Open;

					animator.SetFloat(speedF, 0);

					return true;
				}
			}
		}

		return false;
    }

    /// <summary>
    /// Runs every 0.2 s. Step volume, object volume and inLight are cleared after each check, so
    /// they only count if reported between checks. Returns true on a detection, which also sets
    /// Chase, and on an attack.
    /// </summary>
    private bool _WatchHearLight(Vector3 posM, Vector3 posP)
    {
        bool ret = false;

        timerWatchHearLight += Time.deltaTime;

        if (timerWatchHearLight > timeWatchHearLight)
        {
            timerWatchHearLight = 0;

            if (onOneFloor)
            {
                // Heights are flattened so the distance and sight line ignore small height offsets
                // on the same floor.
                posM.y = 2;

                posP.y = 2;

                Vector3 dirMP = posP - posM;

                float distMP = dirMP.magnitude;

                if (distMP < rangeWatchHearLightXZ)
                {
                    Vector3 dirM = transform.forward;

                    if (distMP < rangeWatch)
                    {
                        if (!Physics.Linecast(posM, posP, maskWatch))
                        {
                            // Within attack range with a clear line the monster attacks at any
                            // angle, and the call returns true.
                            if (distMP < rangeAttack)
                            {
                                navMeshAgent.Stop();

                                animator.SetFloat(speedF, 0);

                                GameObject.FindGameObjectWithTag("Putable").GetComponent<SuitcaseVController>()._Failed();

                                state = State.Attack;

                                return true;
                            }

                            float angleMP = Vector3.Angle(dirM, dirMP);

                            if (angleMP < angleWatch)
                            {
                                ret = true;
                            }
                        }
                    }

                    if(!ret && distMP < rangeHearObjects && objectVolumeN != 0)
                    {
                        // Loudness falls off linearly with distance: at 6 m of 15,
                        // hearObjectsVolume is 0.6, so the reported volume must exceed 0.65.
                        float hearObjectsVolume = 1 - distMP / rangeHearObjects;

                        if (objectVolumeN + hearObjectsVolume > 1.25f)
                        {
                            ret = true;
                        }
                    }

                    if (!ret && distMP < rangeHear && stepVolumeN != 0)
                    {
                        // Same test for steps over 10 m: at 4 m hearStepsVolume is 0.6.
                        float hearStepsVolume = 1 - distMP / rangeHear;

                        if (stepVolumeN + hearStepsVolume > 1.25f)
                        {
                            ret = true;
                        }
                    }
                    
                    // inLight is set by OnTriggerEnter with a Light collider and counts only while
                    // the flashlight is on.
                    if(ret == false && flashlightOff == false && inLight == true)
                    {
                        ret = true;
                    }

                    if(ret == false && flashlightOff == false)
					{
                        RaycastHit hit;

                        // Also detects when the first maskLight hit straight ahead within
                        // rangeWatch is tagged Light.
                        if(Physics.Raycast(transform.position + 2 * Vector3.up, dirM, out hit, rangeWatch, maskLight) && hit.transform.CompareTag("Light"))
						{
                            ret = true;
                        }
					}

                    if (ret)
                    {
                        state = State.Chase;

                        // Each detection restarts the chase clock, so a chase ends 7.5 s after the
                        // last one.
                        timer = Time.realtimeSinceStartup;
                    }
				}
            }

            stepVolumeN = 0;

			inLight = false;

			objectVolumeN = 0;
		}

        return ret;
    }

    /// <summary>
    /// Volumes are scaled once here and used by PlayStepsSound.
    /// </summary>
    public void StepAudios(AudioClip[] audios, float minVolume, float maxVolume, float scale)
    {
        this.audios = audios;

        stepMinVolume = scale * minVolume;

        stepMaxVolume = scale * maxVolume;
    }

    /// <summary>
    /// Places the monster at a random waypoint and looks up its components, the player and the
    /// named audio objects.
    /// </summary>
    public void Set(List<Vector3> positions)
    {
		wayPositions = positions;

		animator = GetComponentInChildren<Animator>();

		navMeshAgent = GetComponent<NavMeshAgent>();

		speedF = Animator.StringToHash("speedF");

		stunB = Animator.StringToHash("stunB");

		stunF = Animator.StringToHash("stunF");

		screamT = Animator.StringToHash("screamT");

		wayIndex = Random.Range(0, positions.Count);

        navMeshAgent.enabled = false;

		transform.position = positions[wayIndex];

        navMeshAgent.enabled = true;

		movementController = GameObject.FindGameObjectWithTag("Player").GetComponent<MovementController>();

		playerTransform = movementController.transform;

		// Starting halfway through the interval puts the first check 0.1 s after spawn.
		timerWatchHearLight = timeWatchHearLight/2;

		screamSource = GameObject.Find("Scream").GetComponent<AudioSource>();

        stabSource = GameObject.Find("Stab").GetComponent<AudioSource>();

        mStepsSource = GameObject.Find("mSteps").GetComponent<AudioSource>();

        prevEulerAnglesY = transform.eulerAngles.y;

        speedMax = navMeshAgent.speed;
    }

    /// <summary>
    /// Ignored during an attack. A zero time only stores timeStun and leaves the state unchanged;
    /// otherwise the monster stops, cuts any scream sound and stays stunned for stunTime seconds of
    /// frame time.
    /// </summary>
    public void _Stun(float stunTime)
    {
        if (state == State.Attack)
            return;

        timeStun = stunTime;

        if (stunTime == 0)
            return;

		navMeshAgent.ResetPath();

		animator.SetBool(stunB, true);

		

		if (state == State.Scream)
			screamSource.Stop();

		state = State.Stun;

		timer = 0;

		timer2 = 0;
	}

    /// <summary>
    /// With the flashlight off the monster sees 12.5 m and checks only within 15 m; with it on it
    /// sees 25 m and checks within 25 m plus the light's range.
    /// </summary>
    public void SetFlashLight(bool turnedOff, float rangeLight)
    {
		rangeWatch = turnedOff ? rangeHearObjects - 2.5f : 25;

		flashlightOff = turnedOff;

		rangeWatchHearLightXZ = turnedOff ? rangeHearObjects : rangeWatch + rangeLight;
    }

    public void _Attack()
    {
        animator.SetTrigger("attackT");

        // attackF picks a random tenth between 0 and 1; the stab sound then starts after a
        // 5512-sample delay.
        animator.SetFloat("attackF", Random.Range(0, 11) / 10.0F);

		stabSource.volume = Random.Range(stabMinVolume, stabMaxVolume);

        stabSource.Play(5512);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Light") == false)
            return;

        inLight = true;
    }

	void Update()
    {
        onOneFloor = false;

		Vector3 posM = transform.position;

		Vector3 posP = playerTransform.position;

        float distY = Mathf.Abs(posM.y - posP.y);

        // A vertical gap under 5 m counts as the same floor; otherwise steps are silent and
        // detection checks find nothing.
        if(distY < rangeWatchHearLightY)
            onOneFloor = true;

        switch (state)
        {
			case State.Idle:

				timer += Time.deltaTime;

				if (!_WatchHearLight(posM, posP))
				{
					if (timer > timeIdle)
					{
						NextWayIndex();

						navMeshAgent.SetDestination(wayPositions[wayIndex]);
			
						timer = 0;

						state = State.Walk;
					}
				}
			

				break;

			case State.Walk:

				// Door checks go first and detection next; either one taking over skips the rest
				// of this frame's walk logic, and nothing moves on while the path is still being
				// computed.
				if (!_Open() && !_WatchHearLight(posM, posP) && !navMeshAgent.pathPending)
				{
					if (navMeshAgent.remainingDistance > stopObjects)
					{
						// The animator speed is the desired velocity as a fraction of full speed
						// along the facing, so sideways motion reads near 0 and full forward speed
						// reads 1.
						float v =  Vector3.Dot(navMeshAgent.desiredVelocity/navMeshAgent.speed, transform.forward);

						animator.SetFloat(speedF, v);

                        PlayStepsSound();

                        // If the agent has lost its path, after 10 s it heads for the next
                        // waypoint.
                        if (navMeshAgent.hasPath == false)
						{
							if (timer < timeUnstuck)
								timer += Time.deltaTime;
							else
							{
								NextWayIndex();

								navMeshAgent.SetDestination(wayPositions[wayIndex]);

								timer = 0;
							}
						}
					}
					else
					{
						navMeshAgent.ResetPath();

						state = State.Idle;

						animator.SetFloat(speedF, 0);

						timer = 0;
					}
				}

				break;

			case State.Open:

				// Waits for the door animation; while the door is still closed it asks the door to
				// open, then resumes the agent and returns to the stored state.
				if (openController.AnimationIsPlaying() == false)
				{
					if (openController.opened == false)
						openController.OpenLocked(onOneFloor);
					else
					{
						navMeshAgent.Resume();

						state = stateDump;
					}
				}

				break;

			case State.Stun:

				timer += Time.deltaTime;

				if (timer > timeStun)
				{
					animator.SetBool(stunB, false);

					animator.SetFloat(speedF, 0);

					state = State.Idle;

					timer = 0;

					timer2 = 0;
				}
				else
				{
					timer2 += Time.deltaTime;

					// Every 0.5 s the stun animation blend moves to a random tenth between 0 and
					// 1.
					if (timer2 > timeStunChange)
					{
						animator.SetFloat(stunF, Random.Range(0, 11) / 10.0F);

						timer2 = 0;
					}
				}

				break;

			case State.Chase:

				// Without an active charge a detection first screams; with one, the monster chases
				// straight away.
				if (charging == false)
				{
					navMeshAgent.ResetPath();

					animator.SetFloat(speedF, 0);

					animator.SetTrigger(screamT);

					state = State.Scream;
				}
				else
				{
					if (!_Open())
					{
						// A detection here refreshes timer and keeps the chase going.
						_WatchHearLight(posM, posP);

						if (Time.realtimeSinceStartup - timer > timeChase)
						{
							navMeshAgent.ResetPath();

							animator.SetFloat(speedF, 0);

							state = State.Idle;

							timer = 0;

							timer2 = 0;
						}
						else if (Time.realtimeSinceStartup - timer2 > timeChaseRepath)
						{
							// Repaths toward the player every 0.2 s of real time.
							if (navMeshAgent.enabled)
								navMeshAgent.SetDestination(playerTransform.position);

							timer2 = Time.realtimeSinceStartup;
						}

						float v = Vector3.Dot(navMeshAgent.desiredVelocity/navMeshAgent.speed, transform.forward);

						animator.SetFloat(speedF, v);

                        PlayStepsSound();
                    }
				}
								
				break;

			case State.Scream:
				
				if (animator.IsInTransition(0))
				{
					AnimatorTransitionInfo transitionInfo = animator.GetAnimatorTransitionInfo(0);
					
					// The chase begins only as the animator leaves the scream for movement; that
					// moment also starts the disorientation effect and the 30 s charge.
					if (transitionInfo.IsName("Scream -> Movement"))
					{
						Camera.main.GetComponent<DisorientationController>().Disorientation();

						charging = true;

						timeScream = Time.realtimeSinceStartup;

						state = State.Chase;
					}
				}
				else
				{
					if(screamSource.isPlaying == false)
					{
						AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);

						// The scream sound starts once the scream animation is 40% through, and
						// only if it is not already playing.
						if (stateInfo.IsName("Scream") && stateInfo.normalizedTime > 0.4f)
							screamSource.Play();
					}
				}

				break;

		}

        

        prevEulerAnglesY = transform.eulerAngles.y;

		if (charging == false)
			return;

		// The charge expires 30 s of real time after the scream ended, after which the next
		// detection screams again.
		if (Time.realtimeSinceStartup - timeScream > timeScreamCharge)
		{
			charging = false;
		}
	}

}
