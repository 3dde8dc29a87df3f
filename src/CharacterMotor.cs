/*
 * Drives a rigidbody along a looping chain of waypoint transforms. The route is modelled as two
 * joined quadratic Bézier curves, which are rebuilt each time the character passes a waypoint.
 * Start copies this robot's waypoints from the level object and builds the first pair of curves.
 * Each FixedUpdate then finds the curve parameter nearest the body, snaps position and yaw onto
 * the curve, and applies custom gravity and a drive force that tracks a target speed. The path
 * settings carry the shared state: waypoint indices, control points P1 and P3, the last parameter
 * ti and the braking flags set by demitour.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class CharacterMotor : AbstractBehaviour
{
    public bool forceZ;
    public float Zobjectif;
    /// <summary>
    /// True when the object is tagged Player; Movement then takes speed from the stride component
    /// instead of from the starting speed.
    /// </summary>
    public bool joueurLocal;
    /// <summary>
    /// Inspector movement speed captured in Start; it is the base for non-local characters because
    /// movementSpeed is overwritten every physics step.
    /// </summary>
    private float speedIni;

    public GeneralSettings general = new GeneralSettings();
    public MovementSettings movement = new MovementSettings();
    public RotationSettings rotation = new RotationSettings();
    public CollisionSettings collision = new CollisionSettings();

    public PathSettings path = new PathSettings();

    void Start()
    {
        // Built-in gravity is off; Gravity() applies a custom force every physics step instead.
        m_Rigidbody.useGravity = false;
        joueurLocal = tag.Equals("Player");

        speedIni = movement.movementSpeed;

        movement._niveau = GameObject.Find("Parametres").GetComponent<Niveau>();

        movement._playerExtras = GetComponent<PlayerExtras>();

        movement._antStride = GetComponent<ANT_Mobile_Stride_HR>();

        // Player numbers start at 1, so number 1 selects the level's first waypoint list.
        int robot = movement._playerExtras.number - 1;
        Transform[] targets = GameObject.Find("Parametres").GetComponent<Niveau>().waypoints[robot].targets;
        // Copies into a new array, so writes to path.targets slots do not touch the level's own
        // list.
        path.targets = new Transform[targets.Length];
        for (int i = 0; i < targets.Length; i++)
        {
            path.targets[i] = targets[i];
        }

        m_Rigidbody = GetComponent<Rigidbody>();

        // Puts the body on its current waypoint and faces the next one before the first curves are
        // built.
        m_Rigidbody.MovePosition(path.targets[path.currentWaypoint].position);
        transform.LookAt(path.targets[path.nextWaypoint].position);

        // GetPoint reads P1 and P3, which this call computes from the waypoint tangents.
        ChangementWaypoint(path.currentWaypoint);

        path.splinePosition = path.targets[path.currentWaypoint].position;
        path.oldSplinePosition = path.targets[path.currentWaypoint].position;
    }

    /// <summary>
    /// Squared horizontal distance between the body and the curve point at t; height is ignored, so
    /// only the XZ offset decides the closest point, and squaring keeps the ordering GetTValue
    /// needs.
    /// </summary>
    public float GetDstToPath(float t)
    {
        Vector3 p = GetPoint(t);
        Vector3 d = p - m_Rigidbody.position;
        d.y = 0;
        return d.sqrMagnitude;
    }

    /// <summary>
    /// Makes newWaypoint the start of the first curve and picks the two waypoints after it in the
    /// travel direction, wrapping around the array. P1 is where the tangent line through start
    /// (along its forward) meets the tangent line through end (along its forward), solved in the XZ
    /// plane by Cramer's rule; P3 is found the same way for end and next. Parallel tangents give a
    /// zero determinant, and the midpoint is used instead. Example: with 4 targets going forward,
    /// newWaypoint 3 gives next 0 and next-next 1.
    /// </summary>
    public void ChangementWaypoint(int newWaypoint)
    {
        Vector3 start, end, next, forwardStart, forwardEnd, forwardNext;
        if (movement._playerExtras.sensDirect)
        {
            path.currentWaypoint = newWaypoint;
            path.nextWaypoint = (newWaypoint + 1) % path.targets.Length;
            path.nextNextWaypoint = (newWaypoint + 2) % path.targets.Length;

            start = path.targets[path.currentWaypoint].position;
            end = path.targets[path.nextWaypoint].position;
            next = path.targets[(path.nextWaypoint + 1) % path.targets.Length].position;

            forwardStart = path.targets[path.currentWaypoint].forward;
            forwardEnd = path.targets[path.nextWaypoint].forward;
            forwardNext = path.targets[(path.nextWaypoint + 1) % path.targets.Length].forward;
        }
        else
        {
            // Going backwards the indices count down and wrap to the end: with 4 targets,
            // newWaypoint 0 gives next 3 and next-next 2, and newWaypoint 1 gives next 0 and
            // next-next 3.
            path.currentWaypoint = newWaypoint;
            if (newWaypoint > 0)
            {
                path.nextWaypoint = (newWaypoint - 1) % path.targets.Length;
            }
            else
            {
                path.nextWaypoint = path.targets.Length - 1;
            }
            if (newWaypoint > 1)
            {
                path.nextNextWaypoint = (newWaypoint - 2) % path.targets.Length;
            }
            else
            {
                path.nextNextWaypoint = path.targets.Length - 2 + newWaypoint;
            }

            // Derived from nextWaypoint, it selects the same waypoint as path.nextNextWaypoint in
            // every case.
            int nextNextWaypoint;
            if (path.nextWaypoint > 0)
            {
                nextNextWaypoint = (path.nextWaypoint - 1) % path.targets.Length;
            }
            else
            {
                nextNextWaypoint = path.targets.Length - 1;
            }

            start = path.targets[path.currentWaypoint].position;
            end = path.targets[path.nextWaypoint].position;
            next = path.targets[nextNextWaypoint % path.targets.Length].position;

            // Forwards are negated so the tangents follow the reverse travel direction.
            forwardStart = -path.targets[path.currentWaypoint].forward;
            forwardEnd = -path.targets[path.nextWaypoint].forward;
            forwardNext = -path.targets[nextNextWaypoint % path.targets.Length].forward;
        }
        // 2D cross product of the two tangents in XZ; zero means they are parallel and have no
        // single intersection.
        float determinantStart = forwardEnd.x * forwardStart.z - forwardEnd.z * forwardStart.x;
        if (determinantStart == 0)
        {
            path.P1 = start + (end - start) / 2;
        }
        else
        {
            float c1 = (forwardStart.x * (end.z - start.z) + (start.x - end.x) * forwardStart.z) / determinantStart;
            // c1 is how far along forwardEnd from end the two tangent lines meet; the y of P1
            // follows from the same offset.
            path.P1 = end + c1 * forwardEnd;
        }

        float determinantEnd = forwardNext.x * forwardEnd.z - forwardNext.z * forwardEnd.x;
        if (determinantEnd == 0)
        {
            path.P3 = end + (next - end) / 2;
        }
        else
        {
            float c3 = (forwardEnd.x * (next.z - end.z) + (end.x - next.x) * forwardEnd.z) / determinantEnd;
            path.P3 = next + c3 * forwardNext;
        }
    }

    /// <summary>
    /// Searches t from the last value ti up to 2 in steps of 0.001 for the curve point closest to
    /// the body. This means t never moves backwards along the route, and one call costs up to about
    /// 2000 evaluations. Values below 1 lie on the first curve and 1 to 2 on the second. Example:
    /// with ti 0.8 and a best match at 1.05, the body has passed the next waypoint, so the curves
    /// shift one waypoint ahead and 0.05 is stored and returned.
    /// </summary>
    public float GetTValue()
    {
        float bestT = path.ti;
        float best = GetDstToPath(path.ti);
        for (float t = path.ti; t < 2f; t+= 0.001f)
        {
            if (GetDstToPath(t) < best)
            {
                best = GetDstToPath(t);
                bestT = t;
            }
        }

        if (bestT > 1f)
        {
            if (movement._playerExtras.sensDirect)
            {
                ChangementWaypoint((path.currentWaypoint+1) % path.targets.Length);
            }
            else
            {
                // Stepping back from index 0 wraps to the last waypoint.
                if (path.currentWaypoint > 0)
                {
                    ChangementWaypoint((path.currentWaypoint - 1) % path.targets.Length);
                }
                else
                {
                    ChangementWaypoint(path.targets.Length - 1);
                }
            }
            bestT -= 1f;
        }
        path.ti = bestT;
        return bestT;
    }

    /// <summary>
    /// For t below 1 it blends the current waypoint, P1 and the next waypoint; from 1 to 2 it uses
    /// t-1 on the next waypoint, P3 and the next-next one. At t 0.5 the first curve gives
    /// 0.25·start + 0.5·P1 + 0.25·end.
    /// </summary>
    public Vector3 GetPoint(float t)
    {
        float time;
        if (t < 1f) {
            time = 1f - t;
            return time * time * path.targets[path.currentWaypoint].position + 2f * t * time * path.P1 + t * t * path.targets[path.nextWaypoint].position;
        }
        else 
        {
            time = 2f - t;
            float t2 = t - 1f;
            return time * time * path.targets[path.nextWaypoint].position + 2f * t2 * time * path.P3 + t2 * t2 * path.targets[path.nextNextWaypoint].position;
        }
    }

    /// <summary>
    /// Half the derivative of the same Bézier pieces; callers use only its direction, so the
    /// missing factor of 2 does not matter.
    /// </summary>
    public Vector3 GetDirection(float t)
    {
        float currentT;
        if (t < 1f)
        {
            currentT = 1f - t;
            return currentT * (path.P1 - path.targets[path.currentWaypoint].position) + t * (path.targets[path.nextWaypoint].position - path.P1);
        }
        else
        {
            currentT = 2f - t;
            float nextT = t - 1f;
            return currentT * (path.P3 - path.targets[path.nextWaypoint].position) + nextT * (path.targets[path.nextNextWaypoint].position - path.P3);
        }
    }

    private void UpdateSplinePositionAndRotation()
    {
        // GetTValue may shift the waypoints, so the point and direction are evaluated afterwards,
        // on the updated curves.
        float t = GetTValue();
        path.splinePosition = GetPoint(t);
        path.splineDirection = GetDirection(t);
        path.splineRotation = Quaternion.LookRotation(path.splineDirection, Vector3.up);
        path.ti = t;
    }

    /// <summary>
    /// In straight-line levels only z is locked to the current waypoint's z, leaving x free.
    /// Otherwise x and z snap to the spline and y is kept. Nothing moves while path.freiner is set.
    /// </summary>
    private void SetToSplinePosition()
    {
        if (movement._niveau.ligneDroite)
        {
            Vector3 newSplinePos = new Vector3(m_Rigidbody.position.x, m_Rigidbody.position.y, path.targets[path.currentWaypoint].position.z);
            if (!(path.freiner))
            {
                m_Rigidbody.MovePosition(newSplinePos);
            }            
        }
        else
        {
            Vector3 newSplinePos = new Vector3(path.splinePosition.x, m_Rigidbody.position.y, path.splinePosition.z);
            if (!(path.freiner))
            {
                m_Rigidbody.MovePosition(newSplinePos);
            }            
        }
    }

    /// <summary>
    /// Takes yaw from the spline and keeps roll; straight-line levels also zero the pitch, while
    /// curved levels keep the current pitch.
    /// </summary>
    private void HandcarRotation()
    {
        if (movement._niveau.ligneDroite)
        {
            float newXTargetRotation = 0;

            float targetRotationY = path.splineRotation.eulerAngles.y;
            float targetRotationZ = m_Rigidbody.rotation.eulerAngles.z;

            m_Rigidbody.rotation = Quaternion.Euler(newXTargetRotation, targetRotationY, targetRotationZ);
        }
        else
        {
            float xTargetRotation = m_Rigidbody.rotation.eulerAngles.x;
            float yTargetRotation = (path.splineRotation.eulerAngles.y);
            float zTargetRotation = m_Rigidbody.rotation.eulerAngles.z;

            m_Rigidbody.rotation = Quaternion.Euler(xTargetRotation, yTargetRotation, zTargetRotation);
        }
    }

    /// <summary>
    /// Acts as a toggle. A call on a non-kinematic body reverses travel, rebuilds the curves with
    /// the waypoint that was ahead as the new current one, makes the body kinematic and sets
    /// braking. A call while kinematic restores physics and clears braking. FixedUpdate also clears
    /// isKinematic at the end of each step, so the kinematic state lasts at most until the next
    /// physics step.
    /// </summary>
    public void demitour()
    {
        if (!(m_Rigidbody.isKinematic))
        {
            movement._playerExtras.sensDirect = !movement._playerExtras.sensDirect;
            ChangementWaypoint(path.nextWaypoint);
            // The old t belongs to the previous curve, so the search starts again from 0.
            path.ti = 0f;
            m_Rigidbody.isKinematic = true;
            path.freiner = true;
            path.demiTourEffectue = false;
        }
        else
        {
            m_Rigidbody.isKinematic = false;
            path.freiner = false;
        }                
    }

    /// <summary>
    /// Only bikes are changed: a ray straight down, up to 100 units, gives the ground normal. Its
    /// signed angle from up, around the local right axis, becomes the pitch. Pitch is held to ±45
    /// degrees and roll is zeroed.
    /// </summary>
    protected void LateUpdate()
    {
        //gestion roue vélo sur sol modifié

        RaycastHit tiltCheck;
        float xAngleNew = transform.localEulerAngles.x;
        // Euler angles run from 0 to 360, so a slight nose-down pitch is brought back below 0.
        if (xAngleNew > 180f) xAngleNew -= 360f;
        if (movement.isBike && Physics.Raycast(transform.position, -Vector3.up, out tiltCheck, 100f))
        {
            Vector3 normaleHit = tiltCheck.normal;
            xAngleNew = Vector3.SignedAngle(Vector3.up, normaleHit, transform.right);
        }

        //empecher modif axe en x d etre trop grande
        if (xAngleNew < -45f)
        {
            xAngleNew = -45f;
        }
        if (xAngleNew > 45f)
        {
            xAngleNew = 45f;
        }

        if (movement.isBike)
        {
            transform.localEulerAngles = new Vector3(xAngleNew, transform.localEulerAngles.y, 0);
        }
    }

    /// <summary>
    /// Ground and wall checks run every frame, and the physics step reads their latest results.
    /// </summary>
    private void Update()
    {
        CheckGrounded();
        CheckCollision();
    }

    /// <summary>
    /// Casts from one unit above the pivot along the body's down axis; Ray normalises its
    /// direction, so the cast length is groundRayDistance alone. A hit on the character's own
    /// transform returns early, leaving grounded as it was and sliding false.
    /// </summary>
    private void CheckGrounded()
    {

        movement.sliding = false;
        var ray = new Ray(transform.position + Vector3.up, -transform.up * collision.groundRayDistance);
        if (collision.debugRay)
        {
            Debug.DrawRay(ray.origin, ray.direction * collision.groundRayDistance);
        }
        if (Physics.Raycast(ray, out collision.groundHit, collision.groundRayDistance, collision.groundLayerMask))
        {
            if (collision.groundHit.transform == transform)
            {
                return;
            }
            collision.groundNormal = collision.groundHit.normal;
            // Slopes steeper than slideLimit degrees count as sliding unless tagged Prop; surfaces
            // tagged slideTag always do.
            if (Vector3.Angle(collision.groundNormal, Vector3.up) > movement.slideLimit && collision.groundHit.transform.tag != "Prop")
            {
                movement.sliding = true;
            }
            if (collision.groundHit.transform.tag == movement.slideTag)
            {
                movement.sliding = true;
            }
            collision.grounded = true;

            // Landing on a moving-platform surface parents the character to it so it rides along;
            // standing on any other ground unparents it.
            if (collision.groundHit.transform.tag == general.movingPlatformTag && !general.onMovingPlatform)
            {
                general.onMovingPlatform = true;
                transform.parent = collision.groundHit.transform;
            }
            if (general.onMovingPlatform && collision.groundHit.transform.tag != general.movingPlatformTag)
            {
                general.onMovingPlatform = false;
                transform.parent = null;
            }
        }
        else
        {
            if (general.onMovingPlatform && collision.groundHit.transform == null)
            {
                general.onMovingPlatform = false;
                transform.parent = null;
            }
            collision.grounded = false;
        }
    }

    /// <summary>
    /// Forward ray from one unit up, of length wallRayDistance, that refreshes wallCollision and
    /// wallHit every frame.
    /// </summary>
    private void CheckCollision()
    {
        var ray = new Ray(transform.position + Vector3.up, transform.forward * collision.wallRayDistance);
        if (collision.debugRay)
        {
            Debug.DrawRay(ray.origin, ray.direction * collision.wallRayDistance);
        }
        if (Physics.Raycast(ray, out collision.wallHit, collision.wallRayDistance, collision.wallLayerMask))
        {
            collision.wallCollision = true;
        }
        else
        {
            collision.wallCollision = false;
        }
    }

    /// <summary>
    /// Order matters. The spline point is updated first, then on curved levels an impulse
    /// proportional to the horizontal offset pulls the body toward it, and SetToSplinePosition
    /// snaps it. Only after that are rotation, gravity and drive applied.
    /// </summary>
    void FixedUpdate()
    {
        UpdateSplinePositionAndRotation();

        Vector3 diff = path.splinePosition - m_Rigidbody.position;
        diff.y = 0;
        if (!(movement._niveau.ligneDroite))
        {
            m_Rigidbody.AddForce(diff * path.impulse, ForceMode.Impulse);
        }    

        SetToSplinePosition();

        HandcarRotation();
        Gravity();
        Movement();
        if (path.jump) //debug
        {
            m_Rigidbody.AddForce(new Vector3(0, 15, 0), ForceMode.Impulse);
            path.jump = false;
        }

        // Ends any kinematic state set by demitour after one step.
        if (m_Rigidbody.isKinematic)
        {
            m_Rigidbody.isKinematic = false;
        }
    }

    /// <summary>
    /// With gravityOverrideOnSurface and ground contact, gravity pulls into the ground along the
    /// negated normal; otherwise it pulls along gravityDirection. The default force mode divides by
    /// mass.
    /// </summary>
    private void Gravity()
    {
        if (general.gravityOverrideOnSurface && collision.grounded)
        {
            general.gravityCurrentDirection = -collision.groundNormal;
        }
        else
        {
            general.gravityCurrentDirection = general.gravityDirection;
        }
        m_Rigidbody.AddForce(general.gravityCurrentDirection * general.gravityForce);
    }

    /// <summary>
    /// Sets movementSpeed as a target speed, then a proportional controller pushes the body along
    /// its forward axis toward it.
    /// </summary>
    private void Movement()
    {
        float forceAir = 1f;
        if (!(collision.grounded))
        {
            forceAir = 0.9f;

        }

        // Fatigue factor is 1 + ((0.8n − 1)/118)·(m − 2), clamped to [0.8n, 1], with m =
        // ftemps_course/60. With kEndurance n = 1 it is 1 up to m = 2, 0.9 at m = 61 and 0.8 from
        // m = 120 on.
        float n = movement._playerExtras.kEndurance;
        // The local player's target is the stride component's valeurSpeed times 3 times kSpeed; a
        // bike in the air with x speed under 2 is held at 1.9.
        if (joueurLocal)
        {
            movement.movementSpeed = forceAir * movement._antStride.valeurSpeed * 3f * movement._playerExtras.kSpeed * Mathf.Clamp((1f + ((0.8f * n - 1f)/ 118f) * (((movement._niveau.ftemps_course/60f) - 2f))), 0.8f * n, 1f);

            if (movement.isBike && !(collision.grounded))
            {
                if (Mathf.Abs(m_Rigidbody.velocity.x) < 2.0f)
                {
                    movement.movementSpeed = 1.9f;
                }
            }
        }
        else
        {
            movement.movementSpeed = forceAir * speedIni * movement._playerExtras.kSpeed * Mathf.Clamp((1f + ((0.8f * n - 1f) / 118f) * (((movement._niveau.ftemps_course / 60f) - 2f))), 0.8f * n, 1f);
            // Other characters get a slope factor: xN is the ground normal's x floored at -0.5,
            // applied only when that x is below epsilonGroundNormal. Example: mass 1 and normal x
            // −0.3 multiply speed by 1 + 0.9·1·(−0.3) = 0.73.
            float xN = (collision.groundNormal.x < -0.5f) ? -0.5f : collision.groundNormal.x;
            float isUp = (collision.groundNormal.x < collision.epsilonGroundNormal) ? 0.9f : 0.0f;
            movement.movementSpeed = movement.movementSpeed * (1 + isUp * GetComponent<Rigidbody>().mass * xN);
        }
        // A zero target makes the controller push finished characters back to rest.
        if ((movement._playerExtras.arrive))
        {
            movement.movementSpeed = 0;
        }

        // Only horizontal velocity is kept; its magnitude is the speed the controller compares
        // against.
        Vector3 movement_dir = m_Rigidbody.velocity;
        movement_dir.y = 0;

        RaycastHit tiltCheck;
        float tiltFactorAngle = 1;
        if (Physics.Raycast(transform.position, -Vector3.up, out tiltCheck, 100f))
        {
            Vector3 normalHit = tiltCheck.normal;

            // Converts the signed ground angle to radians using 3.14 and adds 1. Because 1 + sin
            // is never below 0, the clamp leaves a range of 0 to 0.5. Flat ground gives 1, clamped
            // to 0.5, and with no ground within 100 units the factor stays 1.
            tiltFactorAngle = 1 + Mathf.Sin(Vector3.SignedAngle(Vector3.up, normalHit, transform.right) / 180.0f * 3.14f);

            if (tiltFactorAngle < -0.5f)
            {
                tiltFactorAngle = -0.5f;
            }
            if (tiltFactorAngle > 0.5f)
            {
                tiltFactorAngle = 0.5f;
            }
        }

        // Forces act only while race time is positive and the character is ready. The drive is
        // clamp(10·(tilt·speed − horizontal speed), ±100) as an acceleration; for example, a
        // target of 0.5·6 = 3 at horizontal speed 2 gives 10.
        float kp = 10f;
        if ((movement._niveau.ftemps_course>0)&& (movement._playerExtras.pretACourir))
        {
            if ((path.currentWaypoint != path.nextWaypoint)&&(!path.freiner))
            {
                Vector3 sensMvmt = path.splineDirection;
                sensMvmt.y = 0;
                m_Rigidbody.AddForce(transform.forward * Mathf.Clamp(kp * ( tiltFactorAngle * movement.movementSpeed - movement_dir.magnitude), -100.0f, 100f), ForceMode.Acceleration);
            }
            else
            {
                Debug.Log("pas de force appliquee");
                // The brake decelerates with −11 times the horizontal velocity.
                m_Rigidbody.AddForce(new Vector3(-11f * movement_dir.x, -11f * movement_dir.y, -11 * movement_dir.z), ForceMode.Acceleration);
                path.freiner = false;
                float sqrVelo = movement_dir.sqrMagnitude;
                if (((path.freiner)&& (sqrVelo < 2.0f) && (!(path.demiTourEffectue)))) {

                    Debug.Log("Demi tour !");
                    movement._playerExtras.sensDirect = !movement._playerExtras.sensDirect;
                    if (!(movement._niveau.ligneDroite))
                    {
                        ChangementWaypoint(path.nextWaypoint);
                    }
                    m_Rigidbody.MoveRotation((m_Rigidbody.rotation) * Quaternion.Euler(0f, 180f, 0f));
                    path.demiTourEffectue = true;
                    path.freiner = false;
                } 
            }
            if (movement.sliding)
            {
                // Inside FixedUpdate Time.deltaTime returns the fixed step, so the push per step
                // is slideForce times that step.
                m_Rigidbody.AddForce(Vector3.down * movement.slideForce * Time.deltaTime);
            }
        }

        // Stores this step's spline point for the next step.
        path.oldSplinePosition = new Vector3(path.splinePosition.x, path.splinePosition.y, path.splinePosition.z);
    }

    /// <summary>
    /// Adds direction straight to velocity at most once per 0.1 s. forceInfluence blocks further
    /// calls until Invoke calls ResetForceInfluence by name, so renaming that method would leave
    /// the flag set.
    /// </summary>
    public void ChangeVelocity(Vector3 direction)
    {
        if (!general.forceInfluence)
        {
            m_Rigidbody.velocity += direction;
            general.forceInfluence = true;
            Invoke("ResetForceInfluence", 0.1f);
        }
    }

    private void ResetForceInfluence()
    {
        general.forceInfluence = false;
    }
}
