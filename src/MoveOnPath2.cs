/*
 * Drives a Rigidbody along a closed loop of waypoints, taken from the children of the object
 * tagged "Waypoints", in either direction. ChangementWaypoint builds two quadratic Bézier segments
 * ahead of the current waypoint. Each physics step, GetTValue finds the curve parameter nearest
 * the body, and GetPoint and GetDirection turn it into a target position and heading. FixedUpdate
 * then pulls and snaps the body there horizontally while WheelTorque pushes it toward a target
 * speed. The parameter ti and the waypoint indices are shared state: ti is a position within the
 * two segments and drops by one whenever the window advances a waypoint.
 */
using UnityEngine;

public class MoveOnPath2 : MonoBehaviour
{
    public Transform[] targets;
    public float speed = 3f;
    public int nextWaypoint = 1;
    /// <summary>
    /// End of the second segment; in reverse it is two steps behind currentWaypoint, wrapping
    /// around the loop.
    /// </summary>
    public int nextNextWaypoint = 2;
    public bool isBike;
    public int currentWaypoint;

    
    private Vector3 splinePosition;
    private Vector3 oldSplinePosition;
    private Quaternion splineRotation;
    private Vector3 splineDirection;
    private Rigidbody myRigidbody;
    private bool jump;

    public float impulse = 10f;

    /// <summary>
    /// ChangementWaypoint writes samples of the first segment into indices n to 2n-1 and of the
    /// second into 2n to 3n-1.
    /// </summary>
    private Vector3[] pointsEntreWaypoints; // taille de 3 * nbPointsEntreWaypoints avec nbPointsEntreWaypoints pour chaque intervalle 
    /// <summary>
    /// Pitch limit in degrees, applied in LateUpdate.
    /// </summary>
    private float rotationMax = 45f;
    private int nbPointsEntreWaypoints = 10;
    private bool sensDirect = true;
    /// <summary>
    /// Curve parameter of the body: 0 to 1 lies on the first segment, 1 to 2 on the second.
    /// </summary>
    private float ti;

    

    public Vector3 P1;
    public Vector3 P3;


    /// <summary>
    /// Squared distance to the curve point at t with y dropped, so jumps and slopes do not change
    /// which t is nearest.
    /// </summary>
    public float GetDstToPath(float t)
    {
        Vector3 pathToPos = GetPoint(t) - myRigidbody.position;
        pathToPos.y = 0;
        return pathToPos.sqrMagnitude;
    }

    public bool freiner;
    public bool repositionner;
    public bool demiTourEffectue = true;

    /// <summary>
    /// Makes newWaypoint current and rebuilds both segments ahead in the travel direction. In
    /// reverse the indices step down with wrap-around and the forward vectors are negated so
    /// tangents point along travel; with 5 targets, newWaypoint 0 gives nextWaypoint 4 and
    /// nextNextWaypoint 3.
    /// </summary>
    public void ChangementWaypoint(int newWaypoint)
    {
        float t;
        Vector3 P0, P2, P4, tangente0, tangente2, tangente3;

        if (sensDirect)
        {
            currentWaypoint = newWaypoint;
            nextWaypoint = (newWaypoint + 1) % targets.Length;
            nextNextWaypoint = (newWaypoint + 2) % targets.Length;

            //ici on calcule les differents points de la trajectoire
            //on a 2 segments de degré 2
            //on connait les extrémités et la différence des 2 tangentes
            //on a donc P1 le milieu (Q1 dans le document) mais pas P2
            //on connait la direction de la tangente pour avoir P2
            t = 0;
            P0 = targets[currentWaypoint].position;
            P2 = targets[nextWaypoint].position;
            P4 = targets[(nextWaypoint + 1) % targets.Length].position;
            tangente0 = targets[currentWaypoint].forward;
            tangente2 = targets[nextWaypoint].forward;
            tangente3 = targets[(nextWaypoint + 1) % targets.Length].forward;


        }
        else
        { // currentWayPoint = nextWaypoint
            currentWaypoint = newWaypoint;
            if (newWaypoint > 0)
                nextWaypoint = (newWaypoint - 1) % targets.Length;
            else
                nextWaypoint = targets.Length - 1;

            if (newWaypoint > 1)
                nextNextWaypoint = (newWaypoint - 2) % targets.Length;
            else 
                nextNextWaypoint = targets.Length - 2 + newWaypoint;

            int nextnextwaypoint;
            if (nextWaypoint > 0)
                nextnextwaypoint = (nextWaypoint - 1) % targets.Length;
            else
                nextnextwaypoint = targets.Length - 1;

            t = 0;
            P0 = targets[currentWaypoint].position;
            P2 = targets[nextWaypoint].position;
            P4 = targets[nextnextwaypoint % targets.Length].position;
            tangente0 = -targets[currentWaypoint].forward;
            tangente2 = -targets[nextWaypoint].forward;
            tangente3 = -targets[nextnextwaypoint % targets.Length].forward;


        }
        //gestion du premier intervalle  
        float t0 = 0f;
        // 2D cross product of the two tangents in the XZ plane; zero means they are parallel and
        // their lines have no single crossing point.
        float det0 = tangente2.x * tangente0.z - tangente2.z * tangente0.x;
        if (det0 == 0f)
        { // les 2 tangentes sont paralleles
            // A midpoint control point makes the Bézier a straight line, matching the Lerp
            // samples.
            P1 = P0 + (P2 - P0) / 2f;
            for (int i = 0; i < nbPointsEntreWaypoints; i++)
            {
                t = (float)i / nbPointsEntreWaypoints;
                pointsEntreWaypoints[nbPointsEntreWaypoints + i] = Vector3.Lerp(P0, P2, t);
            }
        }
        else
        {
            //intersection des 2 tangentes
            float intersectionV0 = (tangente0.x * (P2.z - P0.z) + (P0.x - P2.x) * tangente0.z) / det0;
            // Solves P0 + s*tangente0 = P2 + u*tangente2 in XZ by Cramer's rule for u, so P1 is
            // where the tangent lines cross and the curve leaves P0 along tangente0 and reaches P2
            // along tangente2.
            P1 = P2 + intersectionV0 * tangente2;

            for (int i = 0; i < nbPointsEntreWaypoints; i++)
            {
                t = (float)i / nbPointsEntreWaypoints;
                t0 = 1f - t;
                pointsEntreWaypoints[nbPointsEntreWaypoints + i] = t0 * t0 * P0 + 2f * t * t0 * P1 + t * t * P2;
            }

        }


        //gestion du deuxieme intervalle  
        float det2 = tangente3.x * tangente2.z - tangente3.z * tangente2.x;
        // Same construction for the second segment, P2 to P4, with control point P3.
        if (det2 == 0f)
        { // les 2 tangentes sont paralleles
            P3 = P2 + (P4 - P2) / 2f;
            for (int i = 0; i < nbPointsEntreWaypoints; i++)
            {
                t = (float)i / nbPointsEntreWaypoints;
                pointsEntreWaypoints[2 * nbPointsEntreWaypoints + i] = Vector3.Lerp(P2, P4, t);
            }
        }
        else
        {
            //intersection des 2 tangentes
            float intersectionV2 = (tangente2.x * (P4.z - P2.z) + (P2.x - P4.x) * tangente2.z) / det2;
            P3 = P4 + intersectionV2 * tangente3;
            for (int i = 0; i < nbPointsEntreWaypoints; i++)
            {

                t = (float)i / nbPointsEntreWaypoints;
                t0 = 1f - t;
                pointsEntreWaypoints[2 * nbPointsEntreWaypoints + i] = t0 * t0 * P2 + 2f * t * t0 * P3 + t * t * P4;
            }
        }



    }


    /// <summary>
    /// Scans forward from ti in steps of 0.01 up to 2, keeping the t with the smallest horizontal
    /// distance; the best t is never below ti, so the body only advances along the curve. If it
    /// lies on the second segment, the window shifts one waypoint in travel direction and t drops
    /// by 1 to name the same point: ti 0.95 with best 1.03 changes waypoint and returns 0.03.
    /// </summary>
    public float GetTValue()
    {

        float t0 = ti;

        //on se met au premier pt d'arret et on cherche le point le plus près.
        float D = GetDstToPath(ti);
        for (float i = ti; i < 2f; i += 0.01f) {
            if (GetDstToPath(i) < D) {
                D = GetDstToPath(i);
                t0 = i;
            }
        }
        if (t0 >= 1) {
            if(sensDirect)
                ChangementWaypoint((currentWaypoint + 1) % targets.Length);
            else if (currentWaypoint > 0)
                ChangementWaypoint((currentWaypoint - 1) % targets.Length);
            else
                ChangementWaypoint( targets.Length-1);
            t0--;
        }
        ti = t0;
        return t0;
    }

    /// <summary>
    /// Below 1, t runs the first Bézier from currentWaypoint through P1 to nextWaypoint; otherwise
    /// t - 1 runs the second from nextWaypoint through P3 to nextNextWaypoint.
    /// </summary>
    public Vector3 GetPoint(float t)
    {
        if (t < 1)
        {
            float t_ = 1f - t;
            return t_ * t_ * targets[currentWaypoint].position + 2f * t * t_ * P1 + t * t * targets[nextWaypoint].position;

        }
        else
        {
            float t_ = 2f - t;
            float t2 = t - 1f;
            return t_ * t_ * targets[nextWaypoint].position + 2f * t2 * t_ * P3 + t2 * t2 * targets[nextNextWaypoint].position;
        }
    }

    // retourne la direction correspondant à un certain t
    public Vector3 GetDirection(float t)
    {
        // Half the Bézier derivative 2[(1-t)(P1-P0) + t(P2-P1)]; only its direction matters to
        // LookRotation and to WheelTorque, which normalizes it.
        if (t < 1f)
        {
            float t_ = 1f - t;
            return t_ * (P1 - targets[currentWaypoint].position) + t * (targets[nextWaypoint].position - P1);
        }
        else
        {
            float t_ = 2f - t;
            float t2 = t - 1f;
            return t_ * (P3 - targets[nextWaypoint].position) + t2 * (targets[nextNextWaypoint].position - P3);
        }

    }

    void Start()
    {
        // GetComponentsInChildren also returns the tagged object's own Transform, which the loop
        // skips by starting at 1; waypoint order is the returned child order.
        Transform[] AllDaTargets = GameObject.FindGameObjectWithTag("Waypoints").GetComponentsInChildren<Transform>();
        targets = new Transform[AllDaTargets.Length - 1];
        for (int i = 1; i < AllDaTargets.Length; ++i)
        {
            targets[i - 1] = AllDaTargets[i];
        }

        // Must exist before ChangementWaypoint below writes into it.
        pointsEntreWaypoints = new Vector3[3 * nbPointsEntreWaypoints];

        myRigidbody = GetComponent<Rigidbody>();
        myRigidbody.MovePosition(targets[currentWaypoint].position);
        if (!sensDirect)
            myRigidbody.MoveRotation(myRigidbody.rotation * Quaternion.Euler(0f, 180f, 0f));
        ChangementWaypoint(currentWaypoint);
        // Seeds both positions so the first velocity estimate in WheelTorque starts from the start
        // waypoint rather than the origin.
        splinePosition = targets[currentWaypoint].position;
        oldSplinePosition = targets[currentWaypoint].position;
    }






    private void demitour()
    {

        // Reverses direction and rebuilds the curve from the old next waypoint, so the old current
        // becomes the one ahead, then starts braking. FixedUpdate clears isKinematic at the end of
        // each step, so the else branch runs only if "j" is pressed again before that step.
        if (!myRigidbody.isKinematic)
        {
            sensDirect = !sensDirect;
            ChangementWaypoint(nextWaypoint);
            // The old t belongs to the previous curve, so the search starts again from 0.
            ti = 0f;
            myRigidbody.isKinematic = true;
            freiner = true;
            demiTourEffectue = false;
        }
        else
        {
            myRigidbody.isKinematic = false;
            freiner = false;
        }

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Only flagged here; FixedUpdate applies the impulse inside a physics step.
            jump = true;
        }
        if (Input.GetKeyDown("j"))
        {
            demitour();
        }
    }

    void FixedUpdate()
    {
        UpdateSplinePositionAndRotation();
        // Horizontal pull toward the curve point scaled by impulse; y is zeroed so gravity and
        // jumps act freely.
        Vector3 diff = splinePosition - myRigidbody.position;
        diff.y = 0;
        myRigidbody.AddForce(diff * impulse, ForceMode.Impulse);
        // The curve update above must come first: the pull, snap, heading and speed control all
        // read splinePosition, splineRotation or ti.
        SetToSplinePosition();
        HandcarRotation();
        WheelTorque();
        if (jump)
        {
            myRigidbody.AddForce(new Vector3(0f, 1f, 0f), ForceMode.Impulse);
            jump = false;
        }
        if (myRigidbody.isKinematic)
            myRigidbody.isKinematic = false;
        
    
    }

    private void UpdateSplinePositionAndRotation()
    {

        float t = GetTValue();
        splinePosition = GetPoint(t);

        splineDirection = GetDirection(t);
        splineRotation = Quaternion.LookRotation(splineDirection, Vector3.up);
        
        ti = t;

    }




    private void SetToSplinePosition()
    {
        // Snaps the body onto the curve in XZ but keeps its height; skipped while freiner is set.
        Vector3 spos = new Vector3(splinePosition.x, myRigidbody.position.y, splinePosition.z);
        if (!freiner)
            myRigidbody.MovePosition(spos);

    }
    private void HandcarRotation()
    {
        // Only the yaw comes from the curve heading; current pitch and roll are kept.
        float x = myRigidbody.rotation.eulerAngles.x;
        float y = splineRotation.eulerAngles.y;

        float z = myRigidbody.rotation.eulerAngles.z;

        myRigidbody.rotation = Quaternion.Euler(x, y, z);
    }

    //fait tilt un bike en + de faire une rotation normale
    protected void LateUpdate()
    {
        // Runs after physics and overrides tilt: a bike takes pitch from the ground normal below
        // it, measured about its right axis, with zero roll, while any other vehicle is kept
        // level. Pitch is clamped to plus or minus rotationMax, so with 45 a raw 350° becomes -10°
        // and -60° becomes -45°.
        float x = transform.localEulerAngles.x;
        // Euler angles run from 0 to 360, so a slight nose-down pitch is brought back below 0.
        if (x > 180f) x -= 360f;
        if (isBike)
        {
            RaycastHit hit;
            if (Physics.Raycast(transform.position, -Vector3.up, out hit, 100.0f))
            {
                Vector3 normal = hit.normal;
                x = Vector3.SignedAngle(Vector3.up, normal, transform.right);
            }
        }

        if (x < -rotationMax)
        {
            x = -rotationMax;
        }
        if (x > rotationMax)
        {
            x = rotationMax;
        }

        if (isBike)
            transform.localEulerAngles = new Vector3(x, transform.localEulerAngles.y, 0f);
        else
            transform.localEulerAngles = new Vector3(0f, transform.localEulerAngles.y, 0f);
    }

    private void WheelTorque()
    {
        // Speed is estimated from how far the curve point moved in one fixed step, not from the
        // Rigidbody velocity.
        Vector3 curVelocity = 1 / Time.fixedDeltaTime * (splinePosition - oldSplinePosition);
        curVelocity.y = 0;
        Debug.Log("v : " + curVelocity.magnitude);

        RaycastHit hit;
        float smoothing = 1;
        // smoothing is 1 on flat ground, else 1 plus the sine of the signed slope angle (3.14
        // approximating pi), and it scales the target speed: at +30° it is 1.5, so speed 3 targets
        // 4.5.
        if (Physics.Raycast(transform.position, -Vector3.up, out hit, 100.0f))
        {
            Vector3 normal = hit.normal;
            smoothing = 1 + Mathf.Sin(Vector3.SignedAngle(Vector3.up, normal, transform.right) / 180 * 3.14f);
        }
        float k = 10f;
        if (currentWaypoint != nextWaypoint && !freiner)
        {
            Vector3 Tangent = GetDirection(ti);
            Tangent.y = 0;
            // Proportional control along the horizontal tangent, k times the speed error clamped
            // to ±100: target 3 and measured 1 gives 20, and above target the force turns
            // negative.
            myRigidbody.AddForce(Tangent.normalized * Mathf.Clamp(k * (smoothing * speed - curVelocity.magnitude), -100f, 100f), ForceMode.Force);

        }
        else
        {
            // When braking, or when current equals next because the loop has one waypoint, applies
            // a velocity change of -11 times the estimated velocity.
            myRigidbody.AddForce(new Vector3(-11 * curVelocity.x, -11 * curVelocity.y, -11 * curVelocity.z), ForceMode.VelocityChange);
            freiner = false;
            float v2 = curVelocity.sqrMagnitude;
            if (freiner && v2 < 2f && !demiTourEffectue)
            {
                sensDirect = !sensDirect;
                ChangementWaypoint(nextWaypoint);
                myRigidbody.MoveRotation(myRigidbody.rotation * Quaternion.Euler(0f, 180f, 0f));
                demiTourEffectue = true;
                freiner = false;
            }
            

        }


        // Kept for the next step's velocity estimate.
        oldSplinePosition = new Vector3(splinePosition.x, splinePosition.y, splinePosition.z);
    }

}
