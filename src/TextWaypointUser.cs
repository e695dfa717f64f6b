/*
 * Moves an object along one of several TextWaypoint paths by rotating and translating it directly,
 * not through physics. The speedArray entry for the current point scales the forward speed (x) and
 * the turn rate (y). A point's layer can mark it as a wait point or a reverse point. At the end of
 * a path, another path is chosen at random. A box trigger on the first child stretches with speed,
 * and cars on layer 3 inside it set stopTrigger and turn flags through the trigger callbacks,
 * which Update uses to steer around them or back off.
 */
using UnityEngine;


public class TextWaypointUser : MonoBehaviour
{
    //user input component
    public TextWaypoint[] textWaypoint;

    //movment method
    int current = 0;
    /// <summary>
    /// Index into textWaypoint. It starts at 0, so the first path is always element 0.
    /// </summary>
    int currentPath;
    const int MIN_DISTANCE = 1;
    const int STOP_DISTANCE = 1;
    public float speedNum = 10;
    public float rotSpeedNum = 10;
    /// <summary>
    /// Only the first wait lasts 6 seconds; every later wait is redrawn between 3 and 6 seconds.
    /// </summary>
    private float waitTime = 6f;
    private const int CAR_LAYER = 3;
    float currentSpeed;
    BoxCollider vision;
    float visionLength = 6;
    float visionMultiplier = 0.3f;
    Transform child;
    float speedTranisionTime = 2.5f;

    float timer = 0f;
    bool isWaiting = false;
    bool hasWaited = false;
    Vector3 dif;
    const float MIDDLE = 3f;

    //trigger movment
    bool stopTrigger;
    bool turnRight;
    bool turnLeft;
    Quaternion DirectionalFinal;
    const int WAIT_LAYER = 6;
    const int REVERSE_LAYER = 7;

    void Start()
    {
        // The first child is the collider grabber
        child = gameObject.transform.GetChild(0);
        vision = child.GetComponentInChildren<BoxCollider>();
    }

    void Update()
    {

        #region Initialize Movment

        //initiate movment verlocity
        float speed = speedNum * textWaypoint[currentPath].speedArray[current].x;
        float rotSpeed = rotSpeedNum * textWaypoint[currentPath].speedArray[current].y;

        //adjust the transision time for acceleation based on player input
        float moveTime = speedTranisionTime;
        // Only positive speed factors scale acceleration. A factor of 2 gives a moveTime of 5,
        // which makes the lerp converge faster; a factor of 0 or less keeps 2.5.
        if(textWaypoint[currentPath].speedArray[current].x > 0)
        {
            moveTime = speedTranisionTime * textWaypoint[currentPath].speedArray[current].x;
        }


        //if in trigger zone stop for distance 
        if (textWaypoint[currentPath].path[current].gameObject.layer == WAIT_LAYER 
            && Vector3.Distance(transform.position, textWaypoint[currentPath].path[current].transform.position) < STOP_DISTANCE)
        {
            // Target speed drops to 0 near a wait point, so the object eases toward a stop.
            speed = 0;
        }


        //detect if in minimum distance and skip to next point
        if (Vector3.Distance(transform.position, textWaypoint[currentPath].path[current].transform.position) < MIN_DISTANCE)
        {
            // On reaching a wait point, current advances at once and isWaiting is set, and the
            // Wait region below holds the object in place until the timer passes waitTime. The
            // next frame's distance check is already made against the following point.
            if (textWaypoint[currentPath].path[current].gameObject.layer == WAIT_LAYER && !hasWaited)
            {
                if (!isWaiting)
                {
                    isWaiting = true;
                    current++;
                }
            }
            else
            {
                // Passing a normal point clears the wait state and draws the next wait time.
                current++;

                hasWaited = false;
                isWaiting = false;
                timer = 0f;
                waitTime = Random.Range(3f, 6f);
            }
        }

        // A path is chosen at random from all of them, so the same path can be picked again.
        if (current >= textWaypoint[currentPath].path.Length)
        {
            current = 0;
            currentPath = Random.Range(0, textWaypoint.Length);
        }

        //turning trajectory
        Quaternion DirectionalComposed = Quaternion.LookRotation(textWaypoint[currentPath].path[current].transform.position - transform.position);
        
        if (textWaypoint[currentPath].path[current].gameObject.layer == REVERSE_LAYER)
        {
            // For reverse points the look rotation is turned 180 degrees about y, so the object
            // faces away from the point.
            DirectionalComposed *= Quaternion.Euler(0, 180, 0);
        }

        // While blocked, the heading is turned 90 degrees right or left. If neither flag is set,
        // or both are, the speed becomes -1 and DirectionalFinal keeps its value from the previous
        // frame.
        if (stopTrigger)
        {
            if (turnRight)
            {
                DirectionalFinal = DirectionalComposed * Quaternion.Euler(0, 90, 0);
            }
            if (turnLeft)
            {
                DirectionalFinal = DirectionalComposed * Quaternion.Euler(0, -90, 0);
            }

            if (!turnLeft && !turnRight || turnLeft && turnRight)
            {
                speed = -1;
            }
        }
        else
        {
            DirectionalFinal = DirectionalComposed;
        }

        #endregion

        #region Trigger Detection

        // The lerp factor is moveTime times the frame time. For example, 2.5 × 0.02 closes 5% of
        // the gap each frame.
        currentSpeed = Mathf.Lerp(currentSpeed, speed, moveTime * Time.deltaTime);

        //mathmatical sive scaler
        if (child)
        {
            // The box lengthens with speed. At currentSpeed 10 it is 6 + 10 × 0.3 = 9 long.
            vision.size = new Vector3(vision.size.x, vision.size.y, visionLength + (currentSpeed * visionMultiplier));

            // The centre moves forward so the box reaches ahead. At speed 10 it sits at 1.5 + 10 ×
            // 0.15 = 3.
            vision.center = new Vector3(vision.center.x, vision.center.y, ((visionLength / 4) + (currentSpeed * (visionMultiplier / 2))));
        }

        #endregion

        #region Wait

        // While waiting, the object neither turns nor moves. Once the timer reaches waitTime,
        // hasWaited lets the else branch run on the next frame, and that branch clears all the
        // wait flags.
        if (isWaiting && !hasWaited)
        {
            currentSpeed = 0;
            timer += Time.deltaTime;

            if (timer >= waitTime)
            {
                hasWaited = true;
            }
        }
        else
        {
            //turn towards the point
            transform.rotation = Quaternion.Slerp(transform.rotation, DirectionalFinal, rotSpeed * Time.deltaTime);
            // Translate works in local space, so the object moves along its own forward axis.
            transform.Translate(0, 0, currentSpeed * Time.deltaTime);

            hasWaited = false;
            isWaiting = false;
            timer = 0f;
        }

        #endregion

    }

    private void OnTriggerEnter(Collider other)
    {
        // Only colliders on the car layer block; all other layers are ignored.
        if (other.gameObject.layer == CAR_LAYER)
        {
            stopTrigger = true;
        }

    }

    private void OnTriggerStay(Collider other)
    {

        if (other.gameObject.layer == CAR_LAYER)
        {
            // dif points from the other car to this one, so -dif points toward the other car.
            dif = transform.position - other.transform.position;
            stopTrigger = true;

            // A car more than MIDDLE ahead is passed by turning away from its side; a closer one
            // sets neither flag, so this car creeps backwards.
            float ahead = Vector3.Dot(-dif, transform.forward);
            float side = Vector3.Dot(-dif, transform.right);
            // A car behind (ahead negative), or one exactly straight ahead (side 0), also sets
            // neither flag.
            turnRight = ahead > MIDDLE && side < 0;
            turnLeft = ahead > MIDDLE && side > 0;
        }
    }

    private void OnTriggerExit(Collider other)
    {

        // This runs for a collider on any layer and clears all three flags. A car still inside
        // sets them again on its next OnTriggerStay.
        turnLeft = false;
        turnRight = false;
        stopTrigger = false;
        //resume movment
    }
}
