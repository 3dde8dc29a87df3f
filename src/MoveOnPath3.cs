/*
 * Drives a racer along its assigned chain of waypoint transforms once per physics step. The
 * waypoints ahead become two joined cubic Bézier segments, sampled ten times each. Every
 * FixedUpdate finds the curve time nearest the player, advancing a waypoint once that sample is
 * past the join. On winding levels it then snaps x and z onto the curve and turns the body to the
 * curve's heading. It builds a velocity from pedal speed, fatigue, slope and gravity and passes it
 * to CharacterController.Move. Start, or GetTValue if the buffer is still missing, must build
 * targets, lambda and the sample buffer before any curve call; demitour flips the travel
 * direction, and the jump and respawn flags set from outside are consumed on a later step.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveOnPath3 : MonoBehaviour
{
    CharacterController _controller;

    public float gravite = 36.0f;

    public float jumpHeight = 3.0f;

    [HideInInspector]
    private float ks = 0.001728f;				
    [HideInInspector]
    public float kaIncrease = 0.012f;

    public Niveau _niveau;
    public PlayerExtras _playerExtras;
    public ANT_Mobile_Stride_HR _antStride;
    public bool joueurLocal;

    public float maxYSpeed = 50f;
    public float speed = 3f;
    public int currentWaypoint = 1;
    public int nextWaypoint = 2;
    public int nextNextWaypoint = 3;
    /// <summary>
    /// Samples per Bézier segment; curve times are built as index divided by this, so 10 gives
    /// steps of 0.1, and the sample buffer holds three blocks of this size.
    /// </summary>
    private int nbPointsEntreWaypoints = 10;
    [HideInInspector]
    public bool sensDirect = true;
    /// <summary>
    /// Handle length factor: lambda is this times the waypoint spacing, so a spacing of 8 puts each
    /// Bézier handle 2 units along the waypoint's forward axis.
    /// </summary>
    private float klambda = 0.25f;
    [HideInInspector]
    public bool demiTourEffectue = true;
    [HideInInspector]
    public Animator m_Animator;
    public bool touched = false;

    private float currentWeight = 0;

    public float jumpAmount = 0.0f;
    public bool jumping = false;
    private float AIspeed;

    private float ySpeed = 0.0f;
		float xSpeed;
		float forceAvant = 0;
		/// <summary>
		/// Ramp from 0 to 1 that scales how strongly slope changes velocity; reset when the slope
		/// changes sign.
		/// </summary>
		float ka = 0.0f;
		/// <summary>
		/// Slope as 100 times the vertical part of the unit path direction, so it stays within -100
		/// to 100; positive means rising along the travel direction.
		/// </summary>
		public float pente = 0;
		float oldPente = 0f;
    /// <summary>
    /// Air jumps still allowed; each ground jump resets it to jumpCount - 1, so with 2 one extra
    /// jump is possible in the air.
    /// </summary>
    private int jumpsRemaining = 2;
    private int jumpCount = 2;
	  
	 public bool isOtherNetworkPlayer;

    public float angleForce = 30f; // l'angle que l'on veut atteindre

    public bool angleForceActive = false;


    public Transform[] targets = null;            // List of waypoints
    [HideInInspector]

    public bool isBike;


    public Vector3 _velocityMultiplayer = new Vector3(0,0,0);

    private Vector3 splinePosition;
    private Vector3 oldSplinePosition;
    private Quaternion splineRotation;
    private Vector3 splineDirection;

    public bool jump = false;

    /// <summary>
    /// Sample buffer: ChangementWaypoint fills the second block with the first segment and the
    /// third block with the second; GetTValue reads from index nbPointsEntreWaypoints upward.
    /// </summary>
    Vector3[] pointsEntreWaypoints;

    /// <summary>
    /// Curve time from the last GetTValue, normally between 0 and 2; used to turn waypoint progress
    /// into distance.
    /// </summary>
    public float ti = 0;
    /// <summary>
    /// Control points of two joined cubic Béziers: P0–P3 runs from the current to the next
    /// waypoint, P3–P6 on to the one after. P3 is shared and P2, P3, P4 lie on one line, so the
    /// join has no kink.
    /// </summary>
    public Vector3 P0;
    public Vector3 P1;
    public Vector3 P2;
    public Vector3 P3;
    public Vector3 P4;
    public Vector3 P5;
    public Vector3 P6;

    /// <summary>
    /// Index of the nearest sample, 0–9 on the first segment and 10–18 on the second; its last
    /// value seeds the next search.
    /// </summary>
    public int i0 = 0;
    float lambda = 2f;

	public Vector3 _velocity = new Vector3(0, 0, 0);

	public float waitingTime = 0f;

	public Vector3 respawnPoint;
    public bool respawn = false;

    private bool isAI;
    public float sp;
	public bool jumpInMultiplayer = false;
	public float velocityMagnitude;
    void Start()
    {

        _velocityMultiplayer = new Vector3(0, 0, 0);
        AIspeed = 32f/10f;
        pente = 0;
        currentWaypoint = 0;
        nextWaypoint = 1;
        nextNextWaypoint = 2;



        // The object's tag decides the role: "Player" is the local rider, "OtherPlayers" an AI
        // racer.
        joueurLocal = tag.Equals("Player");
        _controller = GetComponent<CharacterController>();
        _niveau = GameObject.Find("Parametres").GetComponent<Niveau>();
        _playerExtras = GetComponent<PlayerExtras>();
        _antStride = GetComponent<ANT_Mobile_Stride_HR>();
		m_Animator = GetComponent<Animator>();
		touched = false;

        i0 = 0;
        isAI = tag == "OtherPlayers";

        if (_niveau.routeElevee)
        {
            _controller.center = new Vector3(_controller.center.x, _controller.center.y - 0.1f, _controller.center.z);
        }

        // Player numbers start at 1, so player 1 reads waypoint path 0.
        int index = _playerExtras.number - 1;
        if (GameObject.Find("Parametres") != null && _playerExtras.number>0)
        {
            if (_niveau.waypoints.Length > 0)
            {
                Transform[] losTargets = _niveau.waypoints[index].targets;
                targets = new Transform[losTargets.Length];
                for (int i = 0; i < losTargets.Length; i++)
                {
                    targets[i] = losTargets[i];
                }

                if (_niveau.distanceEntreWaypoints > 0.0f)
                {
                    lambda = klambda * _niveau.distanceEntreWaypoints;

                }
                else
                {
                    lambda = klambda * (targets[nextNextWaypoint].position - targets[nextWaypoint].position).magnitude;

                }




                pointsEntreWaypoints = new Vector3[3 * nbPointsEntreWaypoints];


                transform.position = targets[currentWaypoint].position;
                transform.rotation = targets[currentWaypoint].rotation;

                if (!sensDirect)
                {
                    transform.rotation = transform.rotation * Quaternion.Euler(0, 180, 0);
               

                }

                // Builds P0–P6 and the samples, which GetTValue reads on the first step.
                ChangementWaypoint(currentWaypoint);


                splinePosition = targets[currentWaypoint].position;
                oldSplinePosition = targets[currentWaypoint].position;


            }

        }
        else
        {
            Debug.LogError("Erreur initialisation MOP, player number : " + _playerExtras.number);
        }

                // Initial push of 3 along the facing until WheelTorque sets the velocity.
                _velocity = transform.forward * 3f;
    }


	/// <summary>
	/// Squared horizontal distance: y is zeroed so height above the curve never changes which
	/// sample is nearest.
	/// </summary>
	public float GetDstToPath(float t, Vector3 pos)
    {
        // Find the squared distance to the point at time t
        Vector3 vector_dist = GetPoint(t) - pos;
        vector_dist.y = 0;
        return vector_dist.sqrMagnitude;
    }

    // Calculate the distance to the curve from the current position
    public float GetDstToPath(float t)
    {
        return GetDstToPath(t, transform.position);
    }


    /// <summary>
    /// Rebuilds both Bézier segments starting at newWaypoint in the current travel direction and
    /// refills the sample buffer, with handles along each waypoint's forward axis scaled by lambda.
    /// Indices wrap so the track loops: with 8 waypoints, newWaypoint 7 going forward gives next 0
    /// and next-next 1.
    /// </summary>
    public void ChangementWaypoint(int newWaypoint)
    {
        Vector3 vd0, vd3, vd6;

        float t;

        if (sensDirect)
        {
            currentWaypoint = newWaypoint;
            nextWaypoint = (newWaypoint+1) % targets.Length;
            nextNextWaypoint = (newWaypoint + 2) % targets.Length;
            t = 0;

            P0 = targets[currentWaypoint].position;
            P3 = targets[nextWaypoint].position;
            P6 = targets[(nextWaypoint + 1) % targets.Length].position;

            vd0 = targets[currentWaypoint].forward;
            vd3 = targets[nextWaypoint].forward;
            vd6 = targets[(nextWaypoint + 1) % targets.Length].forward;

            P1 = P0 + lambda * vd0;
            P2 = P3 - lambda * vd3;

            P4 = P3 + lambda * vd3;
            P5 = P6 - lambda * vd6;
        }
        else
        {

            // Reversed: indices count down with wrap-around. Example with 8 waypoints and
            // newWaypoint 0: next 7, nextNext 6, and the curve's third point is waypoint 6.
            currentWaypoint = newWaypoint;
            if (newWaypoint > 0)
            {
                nextWaypoint = (newWaypoint - 1) % targets.Length;
            }
            else
            {
                nextWaypoint = targets.Length-1;
            }

            if (newWaypoint > 1)
            {
                nextNextWaypoint = (newWaypoint - 2) % targets.Length;
            }
            else
            {
                nextNextWaypoint = targets.Length-2 + newWaypoint;
            }

            int prevWaypoint;
            if(nextWaypoint>0)
            {
                prevWaypoint = (nextWaypoint - 1) % targets.Length;
            }
            else
            {
                prevWaypoint = targets.Length - 1;
            }
            t = 0;

            P0 = targets[currentWaypoint].position;
            P3 = targets[nextWaypoint].position;
            P6 = targets[prevWaypoint % targets.Length].position;

            vd0 = -targets[currentWaypoint].forward;
            vd3 = -targets[nextWaypoint].forward;
            vd6 = -targets[prevWaypoint % targets.Length].forward;

            P1 = P0 + lambda * vd0;
            P2 = P3 - lambda * vd3;

            P4 = P3 + lambda * vd3;
            P5 = P6 - lambda * vd6;
        }

        float omt = 0;
        
        // creation de nbPointsEntreWaypoints points
        for (int i=0;i < nbPointsEntreWaypoints;i++)
        {
            t = (float)i / nbPointsEntreWaypoints;
            omt = 1 - t;
            float t2 = t * t;
            float t3 = t * t * t;
            // Bernstein weights (1-t)^3, 3(1-t)^2 t, 3(1-t)t^2 and t^3.
            pointsEntreWaypoints[nbPointsEntreWaypoints + i] = omt * omt * omt * P0 + 3f * omt * omt * t * P1 + 3f * omt * t2 * P2 + t3 * P3;
            pointsEntreWaypoints[2 * nbPointsEntreWaypoints + i] = omt * omt * omt * P3 + 3f * omt * omt * t * P4 + 3f * omt * t2 * P5 + t3 * P6;
        }

    }

    
    //returns value between currentWaypoint and nextWaypoint : t = 0 -> currentWayPoint, t= 1 > nextWayPoint, t=2 -> nextNextWaypoint
    public float GetTValue()
    {
        // Repeats Start's setup if the sample buffer has not been built yet.
        if (pointsEntreWaypoints == null && _playerExtras.number >0) //initialisation
        {
            
            Transform[] losTargets = GameObject.Find("Parametres").GetComponent<Niveau>().waypoints[_playerExtras.number - 1].targets;
            targets = new Transform[losTargets.Length];
            for (int j = 0; j < losTargets.Length; j++)
            {
                targets[j] = losTargets[j];
            }
            if (_niveau.distanceEntreWaypoints > 0.0f)
            {
                lambda = klambda * _niveau.distanceEntreWaypoints;

            }
            else
	            {
	                lambda = klambda * (targets[nextNextWaypoint].position- targets[nextWaypoint].position).magnitude;
	            }


            pointsEntreWaypoints = new Vector3[3 * nbPointsEntreWaypoints];
            transform.position = targets[currentWaypoint].position;
            transform.rotation = targets[currentWaypoint].rotation;

            if (!sensDirect)
            {
                transform.rotation = transform.rotation * Quaternion.Euler(0, 180, 0);


            }

            ChangementWaypoint(currentWaypoint);


            splinePosition = targets[currentWaypoint].position;
            oldSplinePosition = targets[currentWaypoint].position;


        }

        float dist, bestDist;

        // Starting from the previous nearest sample with a strict comparison lets it win any tie.
        bestDist = GetDstToPath(i0 / (float)nbPointsEntreWaypoints); // précédent index

        int i;
        for (i =0; i < nbPointsEntreWaypoints;i++)
        {
            dist = GetDstToPath(i / (float)nbPointsEntreWaypoints);
            if (dist < bestDist)
            {
                bestDist = dist;
                i0 = i;

            }
        }

          // The second segment stops at t = 1.8 so that i0 + 1 still lies inside the buffer when
          // the next sample is read.
          for (i = 0; i < (nbPointsEntreWaypoints - 1); i++)
        {
            dist = GetDstToPath(1 + i / (float)nbPointsEntreWaypoints);
            if (dist < bestDist)
            {
                bestDist = dist;
                i0 = nbPointsEntreWaypoints + i;

            }
        }

        
        // Horizontal chord from the nearest sample to the next; projecting the player's offset
        // onto it measures how far past that sample the player is, negative if behind.
        Vector3 Pi0 = pointsEntreWaypoints[nbPointsEntreWaypoints + i0];
        Vector3 Pi0Plus1 = pointsEntreWaypoints[nbPointsEntreWaypoints + i0 +1];

        Vector3 vi0 = Pi0Plus1 - Pi0;
        vi0.y = 0;
        float di0 = Vector3.Dot(vi0, transform.position - Pi0);

        // on change de segment pour les i0 suivants
        if (i0 > nbPointsEntreWaypoints)
        {
            if (sensDirect)
            {
                ChangementWaypoint((currentWaypoint + 1) % targets.Length);
            }
            else
            {
                if(currentWaypoint > 0)
                    ChangementWaypoint((currentWaypoint - 1) % targets.Length);
                else
                    ChangementWaypoint(targets.Length-1);
            }

            i0 = i0 - nbPointsEntreWaypoints;
        }


        // Nearest sample plus projection gives curve time. di0 over the squared sample length is
        // the fraction along that 0.1 step. Example: i0 = 3 and halfway along gives 0.3 + 0.05 =
        // 0.35.
        // valeur entre 0 et 1
        return i0 / (float)nbPointsEntreWaypoints +di0/ (nbPointsEntreWaypoints * vi0.sqrMagnitude);

    }

    /// <summary>
    /// Evaluates the curve: t below 1 uses the first segment, otherwise the second with local time
    /// t - 1, so 1.5 is the parameter midpoint from P3 to P6.
    /// </summary>
    public Vector3 GetPoint(float t)
    {
        if (t < 1f)
        {
            float omt = (1 - t );
            float t2 = t * t;
            float t3 = t * t * t;
            return omt * omt * omt * P0 + 3f * omt * omt * t * P1 + 3f * omt * t2 * P2 + t3 * P3;
        }
        else
        {
            float omt = (2 - t);
            float u = t-1 , u2 = (t-1)* (t - 1);
            float u3 = (t - 1) * (t - 1)* (t - 1);
            return omt * omt * omt * P3 + 3f * omt * omt * u * P4 + 3f * omt * u2 * P5 + u3 * P6;
        }
    }

    /// <summary>
    /// Derivative of the same curve, not normalized, so its length grows with lambda and waypoint
    /// spacing. Negative t, which GetTValue returns when the player is behind the first sample, is
    /// clamped to 0.
    /// </summary>
    public Vector3 GetDirection(float t)
    {
        Vector3 p = new Vector3();
        float tt;
        
        if (t < 0)
            tt = 0;
        else
            tt = t;

        if (tt < 1f)
        {
            float omt = (1 - tt);

            p = 3 * omt * omt * (P1 - P0) + 6 * omt * tt * (P2 - P1) + 3 * tt * tt * (P3 - P2);
        }
        else
        {
            float omt = (2 - tt);

            p = 3 * omt * omt * (P4 - P3) + 6 * omt * (tt - 1) * (P5 - P4) + 3 * (tt - 1) * (tt - 1) * (P6 - P5);

        }

        return p;
    }


    /// <summary>
    /// Reverses travel except on level 9. Rebuilding from nextWaypoint makes the waypoint ahead the
    /// new start, so the same stretch is walked backwards; on straight-line levels the curve is
    /// left unchanged. The body turn is left to FixedUpdate.
    /// </summary>
    public void demitour()
    {
        if (_niveau.numero != 9)
        {

            sensDirect = !sensDirect;
            if (!_niveau.ligneDroite)
            {
                ChangementWaypoint(nextWaypoint);
            }

            i0 = 0;
            demiTourEffectue = false;


            // The U-turn indicator is shown while travel is reversed.
            GameObject.Find("Interface").GetComponent<MainMenuControl>().uturnIndicator.SetActive(!sensDirect);
        }
    }

    

    private void FixedUpdate()

    {
       
       if(waitingTime > 0f)
       {
       // Inside FixedUpdate, Time.deltaTime is the fixed step length.
       waitingTime -= Time.deltaTime;
       }
        if (joueurLocal)
        {
            speed = _antStride.valeurSpeed; // Speed directly taken from screen value
        }
        else
        {
            // Remote network players keep their current speed value.
            if (!isOtherNetworkPlayer)
            {
                speed = AIspeed; // If is AI update speed
            }
        }

        // Race time over, arrival or a wait forces speed 0.
        if (_niveau.ftemps_course <= 0.0f || _playerExtras.arrive || waitingTime > 0f)
        {
            speed = 0; //Stop the player
        }


        if (!demiTourEffectue)
        {
            transform.rotation = transform.rotation * Quaternion.Euler(0, 180, 0);
            demiTourEffectue = true;
        }

        if(!_playerExtras.arrive)
        {
            
        // Order matters: curve time and point are refreshed before snapping and turning, and
        // WheelTorque then uses the new direction and slope.
        UpdateSplinePositionAndRotation();
        SetToSplinePosition();
        HandcarRotation();
        WheelTorque ();

            if (!_niveau.ligneDroite)
            {
                if (sensDirect)
                {
                    // Progress is waypoints passed over the waypoint count minus three, times lap
                    // length. Example: 13 waypoints, current 4, ti 0.5 gives 4.5 / 10 of
                    // distanceTour; reversed travel subtracts ti.
                    _playerExtras.distanceParcourue = ((float)currentWaypoint + ti) / ((float)targets.Length - 3) * _niveau.distanceTour;
                }
                else
                {
                    _playerExtras.distanceParcourue = ((float)currentWaypoint - ti) / ((float)targets.Length - 3) * _niveau.distanceTour;
                }
            }
            else
            {
                _playerExtras.distanceParcourue = transform.position.x - _niveau.waypoints[0].targets[0].position.x;
            }


        }
        if(m_Animator)
		{


            m_Animator.SetBool("Grounded", _controller.isGrounded);
            if (_playerExtras.arrive)
            {
                velocityMagnitude = 0;
            }
            if (_niveau.depart_donne)
            {
                     m_Animator.SetFloat("Speed", velocityMagnitude);
            }
        }

        // Smoothly move the weight to the new value
        if (m_Animator)
        {
            // Both branches ease layer 1's weight toward 0 at a rate set by speed; at speed 0 the
            // weight does not change.
            if (_controller.isGrounded)
            {
                currentWeight = Mathf.Lerp(currentWeight, 0.0f, speed * Time.deltaTime); // Ground Weight;
                m_Animator.SetLayerWeight(1, currentWeight);
            }
            else
            {
                currentWeight = Mathf.Lerp(currentWeight, 0.0f, speed * Time.deltaTime); // Air Weight;
                m_Animator.SetLayerWeight(1, currentWeight);
            }
            m_Animator.SetBool("Wall", false);
        }




        // One-shot teleport; the flag clears itself.
        if (respawn)
		{
			respawn = false;
			transform.position = respawnPoint;
		}
    }

	
   private void UpdateSplinePositionAndRotation()
    {
        // GetTValue may advance the waypoint and rebuild P0–P6, so it must run before GetPoint and
        // GetDirection. Slope example: a unit direction rising at 30° has y 0.5, giving pente 50.
        float time = GetTValue();

        splinePosition = GetPoint(time);
        splineDirection = GetDirection(time);
        splineRotation = Quaternion.LookRotation(splineDirection, Vector3.up);


        ti = time;
		if (!_niveau.ligneDroite) {
			pente = 100 * splineDirection.normalized.y;
		}
    }
	

		

    private void SetToSplinePosition()
    {


		// Only x and z follow the curve; height is left to the controller's vertical movement.
		Vector3 newPos = new Vector3(splinePosition.x, transform.position.y, splinePosition.z);

        if (!_niveau.ligneDroite)
        {
            transform.position = newPos;
        }

    }


    private void HandcarRotation()
    {
        // Yaw comes from the curve, pitch and roll from the current body; bikes with
        // angleForceActive pitch to -angleForce.
        float RotationX, RotationY, RotationZ;
        RotationX = transform.rotation.eulerAngles.x;
        RotationY = splineRotation.eulerAngles.y;
        RotationZ = transform.rotation.eulerAngles.z;


        if (angleForceActive && isBike)
        {
            RotationX = -angleForce;
        }

        if (!_niveau.ligneDroite)
        {
            transform.rotation = Quaternion.Euler(RotationX, RotationY, RotationZ);
        }

    }


    private void LateUpdate()
    {
    }



    private void Jump()
    {
        bool jumpStart = false;
        if (_niveau.ftemps_course > 0.0f)
        {
            if (jump)
            {
                // Until the firstJumpDone preference is set, a jump also triggers the on-screen
                // button handler.
                if (PlayerPrefs.GetInt("firstJumpDone", 0) == 0)
                {
                    GameObject.Find("Interface").GetComponentInChildren<AfficheBouton>().onTouchButton();
                }


                if (_controller.isGrounded)
                {
                    jumpsRemaining = this.jumpCount -1;
                    jumpAmount += Mathf.Sqrt(jumpHeight * _playerExtras.kJump * 2 * gravite);
                    jumping = true;
                    jumpStart = true;
                    // Precedence gives ((jumpHeight × kJump × 2 × gravite) / 0.435) × jumpFactor;
                    // with defaults 3 and 36 and both factors 1 that is sqrt(496.6) ≈ 22.3.
                    ySpeed += Mathf.Sqrt(jumpHeight * _playerExtras.kJump * 2 * gravite / 0.435f*_playerExtras.jumpFactor);
                    // jumpFactor applies to one jump only.
                    _playerExtras.jumpFactor = 1;
					jumpInMultiplayer = true;
                }
                else if(jumpsRemaining > 0)
                {
                    jumpsRemaining--;
                    jumpAmount += Mathf.Sqrt(jumpHeight * _playerExtras.kJump * 2 * gravite);
                    jumping = true;
                    jumpStart = true;
                    // Downward speed is cancelled first so the air jump always rises; with
                    // defaults it adds sqrt(240) ≈ 15.5.
                    if(ySpeed < 0)
                    {
                        ySpeed = 0;
                    }
                    ySpeed += Mathf.Sqrt(jumpHeight * _playerExtras.kJump * 2 * gravite /0.9f* _playerExtras.jumpFactor);
                    _playerExtras.jumpFactor = 1;
					jumpInMultiplayer = true;
                }
            }

            if (jumpStart && m_Animator)
            {
                m_Animator.SetTrigger("Jump");

            }

        }
        // The request is dropped even when no jump was allowed.
        jump =false;
    }

	private void WheelTorque()
	{

        // Scales this step's target speed sp by airborne state, aerodynamics, kSpeed and fatigue,
        // turns it by slope and ka along the path, adds vertical speed, moves the controller, then
        // sets body pitch and the animation speed.
        float wheelACC = 1f;
        float getFat = 1;

        if (!_controller.isGrounded)
            {
            // 10% less target speed while airborne.
            getFat = 0.9f;
            }
            //Calcul de l'effet de la Fatigue sur v
            float fatCourante = _playerExtras.kEndurance;
            float support;
            if (joueurLocal)
            {
                support = _antStride.valeurSpeed;
                if (_playerExtras.kAero < 1)
                {
                    // With kAero below 1 the sensor speed is converted to power, divided by kAero,
                    // and converted back.
                    support = Preferences.powerToSpeed(Preferences.speedToPower(_antStride.valeurSpeed) / _playerExtras.kAero) / 3.6f;
                }

                // Fatigue factor with f = kEndurance and race time T: 1 + ((0.8f - 1) / 118)(T/60
                // - 2), held between 0.8f and 1. Example f = 1, T = 600: 1 - 0.0017 × 8 ≈ 0.986.
                sp = (wheelACC * getFat) * support * 3f * _playerExtras.kSpeed * Mathf.Clamp(1 + ((0.8f * fatCourante - 1) / 118) * (_niveau.ftemps_course / 60 - 2), 0.8f * fatCourante, 1f);


                if(isBike && !_controller.isGrounded)
                {
                    // This is the squared horizontal speed: below 4 means under 2, and an airborne
                    // bike then gets a fixed sp of 1.9.
                    float vitesseMoyenne = _controller.velocity.x * _controller.velocity.x + _controller.velocity.z * _controller.velocity.z;
                    if (vitesseMoyenne < 4)
                    {
                        sp = 1.9f;
                    }
                }

            }
            else
            {
                sp = (wheelACC * getFat) * 3f * speed * _playerExtras.kSpeed * Mathf.Clamp(1 + ((0.8f * fatCourante - 1) / 118) * (_niveau.ftemps_course / 60 - 2), 0.8f * fatCourante, 1f);

            }

		if (_playerExtras.arrive)
		{
			sp = 0;
		}

        Vector3 direction = splineDirection.normalized;

        // Slope angle reading pente as a percent grade, negative uphill, so sin(B) reduces speed
        // on climbs.
        float B = -Mathf.Atan(pente / 100);

        // Grounded, ySpeed is reset each step to a small downward value, three times gravity per
        // step when sp exceeds 2.
        if (_controller.isGrounded)
        {
            if (sp > 2) //vitesse où on passe en 'roue libre' (pas de pédalage)
            {
                ySpeed = -3 * gravite * Time.deltaTime;
            }
            else
            {
                ySpeed = -gravite / 2 * Time.deltaTime;
            }
        }
        else
        {
            // The limit is tested before subtracting, so falling speed can end one step past
            // -maxYSpeed.
            if (ySpeed > -maxYSpeed) //On peut seulement tomber jusqu'a maxYSpeed
            {
                ySpeed -= gravite * Time.deltaTime;
            }
        }


        if (_niveau.ftemps_course > 0.0f && _playerExtras.pretACourir && waitingTime <= 0f)
        {
            // ka restarts at 0 when the slope changes sign and climbs by kaIncrease per step up to
            // 1; downhill it is held at 0.8 or more. A pente of exactly 0 never resets it.
            if (oldPente * pente < 0)
            {
                ka = 0;
            }
            else
            {
                ka = Mathf.Clamp(ka + kaIncrease, 0, 1);
            }

            if (pente < 0 && ka < 0.8f)
            {
                ka = 0.8f;
            }

            // Straight-line levels move along the body's facing, winding levels along the curve
            // direction.
            if (_niveau.ligneDroite)
            {
                // Uphill example: pente 10, ka 1 gives sin(B) ≈ -0.0995 and factor 1 - 1.98 ×
                // 0.0995 ≈ 0.80. Downhill uses gain 2 and ceiling 3: pente -10 gives about 1.28.
                if (pente > 0)
                {
                    _velocity = Mathf.Clamp((1 + 1.4f * ka / 0.707f * Mathf.Sin(B)), 0.25f, 1.75f) * sp * transform.forward;
                }
                else
                {
                    _velocity = Mathf.Clamp((1 + 2f * ka / 0.707f * Mathf.Sin(B)), 0.25f, 3f) * sp * transform.forward;
                }
            }
            else
            {
                if (pente > 0)
                {
                    _velocity = Mathf.Clamp((1 + 1.4f * ka / 0.707f * Mathf.Sin(B)), 0.25f, 1.75f) * sp * direction;
                }
                else
                {
                    _velocity = Mathf.Clamp((1 + 2f * ka / 0.707f * Mathf.Sin(B)), 0.25f, 3f) * sp * direction;
                }
            }
        }
        else
        {
            _velocity = new Vector3(0, 0, 0);
        }

        // Copied before any vertical speed is added, so only the slope-driven part is kept.
        _velocityMultiplayer = _velocity;

        // Jump runs after ySpeed is set, so its impulse adds to this step's vertical speed.
        if (jump)
        {

            Jump();
        }

		if(_controller.isGrounded)
		{
            if (Preferences.Instance.ridingMode)
            {
                    _velocity += transform.up * ySpeed;

            }
            else
            {
                // -Cross(right, direction) is the path's up axis when the body faces along it, so
                // the negative ySpeed presses into the surface. Reversed on a straight line, the
                // body faces against the unchanged path direction, so the sign flips.
                if (sensDirect || !_niveau.ligneDroite)
                {
                    _velocity += -Vector3.Cross(transform.right, direction) * ySpeed;
                }
                else
                {
                    _velocity += Vector3.Cross(transform.right, direction) * ySpeed;
                }
            }

        }
		else
		{
			_velocity += Vector3.up * ySpeed;
            // Airborne with sp below 3 adds 3 along the facing so a jump keeps moving forward.
            if (sp < 3)
            {
                _velocity += transform.forward * 3; // Pour que le joueur qui saute ne ralenti pas
            }
            }



        if (jumpAmount < 0.0f)
        {
            jumpAmount = 0;
            jumping = false;
        }

        // && binds tighter than ||: before the start the controller always moves; after it a
        // grounded racer at speed 0.6 or less stays still.
        if (!_playerExtras.arrive && (speed > 0.6f || !_controller.isGrounded) || !_niveau.depart_donne)
        {
            
            _controller.Move(_velocity * Time.deltaTime); //La methode qui bouge reellement le joueur

        }
    



        oldSplinePosition = new Vector3(splinePosition.x, splinePosition.y, splinePosition.z);
        oldPente = pente;

        // In multiplayer only the local player and AI racers set their pitch here.
        if (!RetainedUserPicksScript.Instance.multiplayerGame || joueurLocal || isAI)
        {
            if (!_playerExtras.arrive)
            {
                if (isBike)
                {

                    // Pitch from pente: 50 gives asin(0.5) = 30°, applied as -30° about x, nose up
                    // on climbs.
                    float angleInDegrees = (-Mathf.Asin(pente / 100) / Mathf.PI) * 180f;
                    transform.localEulerAngles = new Vector3(angleInDegrees, transform.localEulerAngles.y, 0);

                    if (angleForceActive)
                    {
                        transform.localEulerAngles = new Vector3(-angleForce, transform.localEulerAngles.y, 0);
                    }

                }
                else
                {
                    transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
                }
            }
        }
        // velocityMagnitude is what the next step sends to the animator's Speed.
        if (_playerExtras.arrive || ((speed <= 0.6f) && _controller.isGrounded))
        {
            velocityMagnitude = 0;
        }
        else
        {
            velocityMagnitude = _controller.velocity.magnitude;
        }
    }




}
