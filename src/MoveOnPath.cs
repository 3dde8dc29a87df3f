using UnityEngine;

/// <summary>
/// Drives a Rigidbody along a closed loop of waypoints. Two quadratic Bezier intervals ahead of the
/// vehicle are rebuilt whenever the current waypoint changes. Each physics step pulls the body
/// toward the curve and pushes it forward.
/// </summary>
public class MoveOnPath : MonoBehaviour {
    public Transform[] targets;
    public float speed = 3f;
    public int nextWaypoint = 1;
    public bool isBike;
    public int currentWaypoint;

    public float epsilon = 0.2f;
    public float kangle = 3f;
    private Vector3 splinePosition;
    private Vector3 oldSplinePosition;
    private Quaternion splineRotation;
    private Rigidbody myRigidbody;
    private bool jump;

    public float impulse = 0.03f;

    private Vector3[] pointsEntreWaypoints; // taille de 3 * nbPointsEntreWaypoints avec nbPointsEntreWaypoints pour chaque intervalle 
    private float rotationMax = 45f;
    private int nbPointsEntreWaypoints = 10;
    private bool sensDirect = true;
    private float ti;

    private Vector3 directionOnCurve;

    public Vector3 P1;
    public Vector3 P3;
    public int i0;

    public Chemin chemin;

    public float GetDstToPath(int i) {
        // i counts from the start of the current interval, whose samples are stored from offset
        // nbPointsEntreWaypoints. y is dropped so only horizontal distance counts. The result is
        // squared, which is enough for comparisons.
        Vector3 pathToPos = pointsEntreWaypoints[nbPointsEntreWaypoints + i] - myRigidbody.position;
        pathToPos.y = 0;
        return pathToPos.sqrMagnitude;
    }

    public bool freiner;
    public bool repositionner;
    public bool demiTourEffectue = true;
    public float distanceEntreWaypoint = 10f;

    /// <summary>
    /// Sets currentWaypoint and nextWaypoint in the travel direction. It then fills two sampled
    /// intervals: current to next in slots [n, 2n), and next to the one after in [2n, 3n). P1 and
    /// P3 are their control points.
    /// </summary>
    public void ChangementWaypoint(int newWaypoint) {
        float t;
        Vector3 P0, P2, P4, tangente0, tangente2, tangente3;

        if (sensDirect) {
            currentWaypoint = newWaypoint;
            // Modulo closes the loop; with 5 targets, waypoint 4 is followed by 0.
            nextWaypoint = (newWaypoint + 1) % targets.Length;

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


        } else { // currentWayPoint = nextWaypoint
            currentWaypoint = newWaypoint;
            // In reverse, index 0 wraps to the last target instead of going negative.
            if (newWaypoint > 0)
                nextWaypoint = (newWaypoint - 1) % targets.Length;
            else
                nextWaypoint = targets.Length - 1;

            int nextnextwaypoint;
            if (nextWaypoint > 0)
                nextnextwaypoint = (nextWaypoint - 1) % targets.Length;
            else
                nextnextwaypoint = targets.Length - 1;

            t = 0;
            P0 = targets[currentWaypoint].position;
            P2 = targets[nextWaypoint].position;
            P4 = targets[nextnextwaypoint % targets.Length].position;
            // Tangents are negated in reverse so the curve still leaves each waypoint in the
            // travel direction.
            tangente0 = -targets[currentWaypoint].forward;
            tangente2 = -targets[nextWaypoint].forward;
            tangente3 = -targets[nextnextwaypoint % targets.Length].forward;


        }
        //gestion du premier intervalle  
        float t0 = 0f;
        // This is the 2D cross product of the tangents in the XZ plane. Zero means they are
        // parallel and have no intersection, so the interval becomes a straight line with its
        // midpoint as control point.
        float det0 = tangente2.x * tangente0.z - tangente2.z * tangente0.x;
        if (det0 == 0f) { // les 2 tangentes sont paralleles
            P1 = P0 + (P2 - P0) / 2f;
            for (int i = 0; i < nbPointsEntreWaypoints; i++) {
                // With 10 samples, t runs 0, 0.1 … 0.9. The end point P2 is not stored here but is
                // the first sample of the next interval.
                t = (float)i / nbPointsEntreWaypoints;
                pointsEntreWaypoints[nbPointsEntreWaypoints + i] = Vector3.Lerp(P0, P2, t);
            }
        } else {
            //intersection des 2 tangentes
            float intersectionV0 = (tangente0.x * (P2.z - P0.z) + (P0.x - P2.x) * tangente0.z) / det0;
            // The control point is where the two tangent lines cross in XZ. The curve then leaves
            // P0 along tangente0 and arrives at P2 along tangente2.
            P1 = P2 + intersectionV0 * tangente2;

            for (int i = 0; i < nbPointsEntreWaypoints; i++) {
                t = (float)i / nbPointsEntreWaypoints;
                t0 = 1f - t;
                // Quadratic Bezier: (1-t)²P0 + 2t(1-t)P1 + t²P2.
                pointsEntreWaypoints[nbPointsEntreWaypoints + i] = t0 * t0 * P0 + 2f * t * t0 * P1 + t * t * P2;
            }

        }


        //gestion du deuxieme intervalle  
        float det2 = tangente3.x * tangente2.z - tangente3.z * tangente2.x;
        if (det2 == 0f) { // les 2 tangentes sont paralleles
            P3 = P2 + (P4 - P2) / 2f;
            for (int i = 0; i < nbPointsEntreWaypoints; i++) {
                t = (float)i / nbPointsEntreWaypoints;
                pointsEntreWaypoints[2 * nbPointsEntreWaypoints + i] = Vector3.Lerp(P2, P4, t);
            }
        } else {
            //intersection des 2 tangentes
            float intersectionV2 = (tangente2.x * (P4.z - P2.z) + (P2.x - P4.x) * tangente2.z) / det2;
            P3 = P4 + intersectionV2 * tangente3;
            for (int i = 0; i < nbPointsEntreWaypoints; i++) {

                t = (float)i / nbPointsEntreWaypoints;
                t0 = 1f - t;
                pointsEntreWaypoints[2 * nbPointsEntreWaypoints + i] = t0 * t0 * P2 + 2f * t * t0 * P3 + t * t * P4;
            }
        }



    }

    //on parcourt tous les points en le stockant dans un tableau de longueur nbPointsEntreWaypoints (en convertissant i en tableau à 2 dimensions, où chaque ligne contient tous les points d'un segment)
    //et on garde en mémoire l'indice du point le plus proche. Ensuite on a deux cas:
    //le point le plus proche est un point entre 2 waypoints: on repère les 2 points auxquels il appartient et on trouve l'intersection des droite orthogonale à l'un passant par le waypoint et de la droite passant par
    //le pt et l'autre point, ce qui donne, selon le signe de t, le waypoint que l'on doit checker
    //le pt le plus proche appartient au segment actuel: -si le waypoint n'est pas le dernier, on se place dans le calcul du t comme dans le calcul précédent
    // -si le waypoint est le dernier, on prend le prochain segment dans le sens du parcours 
    public float GetTValue() {
        // The search starts at the last closest index i0, so the nearest sample is only looked for
        // from there onward.
        float D = GetDstToPath(i0);

        //on récupère le pt le plus près dans tout le tableau des points
        float Di0;
        for (int i = i0 + 1; i < nbPointsEntreWaypoints; i++) {
            Di0 = GetDstToPath(i);
            if (Di0 < D) {
                D = Di0;
                i0 = i;
            }
        }
        for (int i = 0; i < nbPointsEntreWaypoints-1; i++) {
            Di0 = GetDstToPath(nbPointsEntreWaypoints + i);
            if (Di0 < D) {
                D = Di0;
                i0 = nbPointsEntreWaypoints + i;
            }
        }


        Vector3 Q0 = pointsEntreWaypoints[nbPointsEntreWaypoints + i0]; //premier point de l'intervalle
        Vector3 Q1 = pointsEntreWaypoints[nbPointsEntreWaypoints + i0 + 1]; //deuxième point de l'intervalle
        Vector3 QQ1 = Q1 - Q0;
        QQ1.y = 0f;
       // This projects the body onto the chord between the closest sample and the next one.
       // Dividing later by |QQ1|² turns it into a fraction of that chord.
       float param = Vector3.Dot(QQ1, myRigidbody.position - Q0);

        // If the closest sample lies in the second interval, the waypoint advances so that
        // interval becomes the first one. i0 is then shifted back by one interval.
        if (i0 >= nbPointsEntreWaypoints) { // on est sur le dernier point du segment on cherche le pt le plus proche du pt milieu entre les deux waypoints, pour ca il faut prendre le waypoint en fonction du sens de parcours
            if (sensDirect)
                ChangementWaypoint((currentWaypoint + 1) % targets.Length);

            else if (currentWaypoint > 0)
                ChangementWaypoint((currentWaypoint - 1) % targets.Length);
            else
                ChangementWaypoint(targets.Length - 1);
            i0 -= nbPointsEntreWaypoints;
        }

        // t is the sample index plus the chord fraction, over the sample count. For example, i0 =
        // 3 and a fraction of 0.5 give 0.3 + 0.05 = 0.35.
        float t = (float)i0 / nbPointsEntreWaypoints + param / (nbPointsEntreWaypoints*QQ1.sqrMagnitude);
        
        Debug.Log("i0 : " + i0.ToString() + "t : " + t.ToString() + " waypoint : " + currentWaypoint.ToString());
        //on a calculé un t, mais on a pas toujours t dans [0,1], il faut updater les waypoints

        //updates du waypoint correspondant 
        if (t > -1.5f && t < 1.5f)
        {
            return t;
        }
        else
        {
            if (t > 0)
            {
                // Whole steps become waypoint changes and only the fractional part is kept. For
                // example, t = 2.3 moves ahead 2 waypoints and returns 0.3.
                ChangementWaypoint((Mathf.FloorToInt(t) + currentWaypoint) % targets.Length);
                return t - Mathf.Floor(t);

            }
            else
            {
                // As above: t = -1.7 moves back 2 waypoints and returns 0.3.
                int indice = currentWaypoint + Mathf.FloorToInt(t);
                if (indice > 0)
                    ChangementWaypoint((currentWaypoint + Mathf.FloorToInt(t)) % targets.Length);
                else
                    ChangementWaypoint((targets.Length + currentWaypoint + Mathf.FloorToInt(t)) % targets.Length);
                return t - Mathf.Floor(t);
            }

        }
        
        
    }

    /// <summary>
    /// Evaluates the first interval's Bezier between currentWaypoint and nextWaypoint, using P1 as
    /// control point.
    /// </summary>
    public Vector3 GetPoint(float t) {
        float square_complement = 1f-t;
        return square_complement * square_complement * targets[currentWaypoint].position + 2f * t * square_complement* P1 + t * t * targets[nextWaypoint].position;
    
    }

    // retourne la direction correspondant à un certain t
    public Vector3 GetDirection(float t) {
            float square_complement = 1f - t;
            return square_complement * ( P1- targets[currentWaypoint].position) + t * (targets[nextWaypoint].position - P1);
        
    }

    void Start() {
        // Three blocks of nbPointsEntreWaypoints samples; ChangementWaypoint writes the second and
        // third.
        pointsEntreWaypoints = new Vector3[3 * nbPointsEntreWaypoints];

        // GetComponentsInChildren also returns the parent's own Transform first, so it is skipped.
        // The order of the children defines the loop order.
        Transform[] AllDaTargets = GameObject.FindGameObjectWithTag("Waypoints").GetComponentsInChildren<Transform>();
        targets = new Transform[AllDaTargets.Length - 1];
        for (int i = 1; i < AllDaTargets.Length; ++i) {
            targets[i - 1] = AllDaTargets[i];
        }

        myRigidbody = GetComponent<Rigidbody>();
        myRigidbody.MovePosition(targets[currentWaypoint].position);
        if (!sensDirect)
            myRigidbody.MoveRotation(myRigidbody.rotation * Quaternion.Euler(0f, 180f, 0f));
        ChangementWaypoint(currentWaypoint);
    }


    /// <summary>
    /// The first press while non-kinematic reverses direction, rebuilds the curves from
    /// nextWaypoint, freezes the body and sets freiner. A press while still kinematic releases it.
    /// FixedUpdate also clears isKinematic on its next step.
    /// </summary>
    private void demitour() {

        if (!myRigidbody.isKinematic) {
            sensDirect = !sensDirect;
            ChangementWaypoint(nextWaypoint);
            // The old sample index belongs to the previous curve, so it is reset.
            i0 = 0;
            myRigidbody.isKinematic = true;
            freiner = true;
            demiTourEffectue = false;
        } else {
            myRigidbody.isKinematic = false;
            freiner = false;
        }
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Space)) {
            jump = true;
            // This impulse is applied at once. FixedUpdate adds a further smaller upward impulse
            // while jump is set.
            myRigidbody.AddForce(new Vector3(0f, 10f, 0f), ForceMode.Impulse);
        }
        if (Input.GetKeyDown("j")) {
            demitour();
        }
    }

    void FixedUpdate() {
        UpdateSplinePositionAndRotation();
        // Only the horizontal offset pulls the body toward the curve, so gravity and jumps keep
        // control of height.
        Vector3 diff = splinePosition - myRigidbody.position;
        diff.y = 0;
        myRigidbody.AddForce(diff * impulse, ForceMode.Impulse);
        // After the pull, the body is also moved directly onto the curve horizontally, unless
        // freiner is set.
        SetToSplinePosition();
        HandcarRotation();
        WheelTorque();
        
        if (jump) {
            myRigidbody.AddForce(new Vector3(0f, 1f, 0f), ForceMode.Impulse);
            jump = false;
        }
        if(myRigidbody.isKinematic)
            myRigidbody.isKinematic = false;
    }

    private void UpdateSplinePositionAndRotation() {


        float t = GetTValue();
        splinePosition = GetPoint(t);

        Vector3 direction = GetDirection(t);
        // Only the yaw of this rotation is applied, in HandcarRotation.
        splineRotation = Quaternion.LookRotation(direction, Vector3.up);

        //on reduit la composante en verticale de la direction
        
        direction.y = 0;
        ti = t;

    }




    private void SetToSplinePosition() {
        Vector3 spos = new Vector3(splinePosition.x, myRigidbody.position.y, splinePosition.z);
        if (!freiner)
            myRigidbody.MovePosition(spos);

    }

    private void HandcarRotation() {
        // Pitch and roll are kept from the physics state; yaw follows the curve.
        float x = myRigidbody.rotation.eulerAngles.x;
        //pour l'instant le sol est incliné en fonction de la direction du rail
        float y = splineRotation.eulerAngles.y;
        float z = myRigidbody.rotation.eulerAngles.z;

        myRigidbody.rotation = Quaternion.Euler(x, y, z);
    }

    private void WheelTorque() {
        // The speed estimate comes from the spline point's displacement per fixed step, not from
        // the Rigidbody's velocity.
        Vector3 curVelocity = 1/Time.fixedDeltaTime * (splinePosition-oldSplinePosition);
        curVelocity.y= 0;

        float k = 10f;
        if (currentWaypoint != nextWaypoint && !freiner) {
            // The forward force is proportional to speed² − v² and clamped to [0, 50], so it only
            // accelerates. For example, speed 3 and v² = 4 give 10 × (9 − 4) = 50.
            myRigidbody.AddRelativeForce(new Vector3(0f, 0f, Mathf.Clamp(k * speed * speed - k * curVelocity.sqrMagnitude, 0f, 50f)), ForceMode.Force);
        } else {
            // VelocityChange applies the change directly, ignoring mass.
            myRigidbody.AddForce(new Vector3(-11 * curVelocity.x, -11 * curVelocity.y, -11 * curVelocity.z), ForceMode.VelocityChange);
            freiner = false;
            float v2 = curVelocity.sqrMagnitude;
            if (freiner && v2 < 2f && !demiTourEffectue) {
                sensDirect = !sensDirect;
                ChangementWaypoint(nextWaypoint);
                myRigidbody.MoveRotation(myRigidbody.rotation * Quaternion.Euler(0f, 180f, 0f));
                demiTourEffectue = true;
                freiner = false;
            }
            if (freiner && v2 < 2f && repositionner) {
                myRigidbody.MovePosition(GetPoint(ti));
                repositionner = false;
                freiner = false;
            }
        }


        // This is kept for the next step's speed estimate.
        oldSplinePosition = splinePosition;
    }

}
