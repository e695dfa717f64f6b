using UnityEngine;

/// <summary>
/// Pedestrian that walks a randomly picked waypoint path, pausing at points on WAIT_LAYER and
/// facing backwards toward points on REVERSE_LAYER.
/// </summary>
public class Character_TextWaypointUser : MonoBehaviour

    { 

    public TextWaypoint[] textWaypoint;
    public float SmoothBlend = .1f;

    public float speedNum = 10;
    public float rotSpeedNum = 10;
    float waitTime = 3;

    Animator anim;
    int current;
    int currentPath;

    const int MIN_DISTANCE = 1;
    const int STOP_DISTANCE = 3;
    const float SPEED_TRANSITION_TIME = 2f;
    const int WAIT_LAYER = 6;
    const int REVERSE_LAYER = 7;
    float currentSpeed;
    float timer;
    bool isWaiting = false;
    bool hasWaited = false;


    void Start()
    {
        anim = GetComponent<Animator>();
    }

    void Update()
    {

        // speedArray entries pair with path entries by index; x scales movement and y rotation.
        float speed = speedNum * textWaypoint[currentPath].speedArray[current].x;
        float rotspeed = rotSpeedNum * textWaypoint[currentPath].speedArray[current].y;

        //check if character is in front of walk waypoint and is desired to  wait 
        if (textWaypoint[currentPath].path[current].gameObject.layer == WAIT_LAYER && Vector3.Distance(transform.position, textWaypoint[currentPath].path[current].transform.position) < STOP_DISTANCE)
        {
            // Target speed drops within 3 units so the lerp brakes before the 1 unit arrival
            // check.
            speed = 0;
        }

        //check if character is at waypoint
        if (Vector3.Distance(transform.position, textWaypoint[currentPath].path[current].transform.position) < MIN_DISTANCE)
        {
            if (textWaypoint[currentPath].path[current].gameObject.layer == WAIT_LAYER && !hasWaited)
            {
                if (!isWaiting)
                {
                    isWaiting = true;
                    // The index moves on as the wait starts, so after the pause the character
                    // heads for the next point without re-triggering the wait.
                    current++;
                }
            }
            else
            {
                current++;
                hasWaited = false;
                isWaiting = false;
                timer = 0;
            }
        }

        //start again at waypoint 1
        if (current >= textWaypoint[currentPath].path.Length)
        {
            current = 0;
            // A new path starts from index 0, and the same path can be picked again.
            currentPath = Random.Range(0, textWaypoint.Length);
        }

        //look rotation
        Quaternion lookTowards = Quaternion.LookRotation(textWaypoint[currentPath].path[current].transform.position - transform.position);

        //inverse rotation
        if (textWaypoint[currentPath].path[current].gameObject.layer == REVERSE_LAYER)
        {
            lookTowards *= Quaternion.Euler(0, 180, 0);
        }

        //current speed
        currentSpeed = Mathf.Lerp(currentSpeed, speed, SPEED_TRANSITION_TIME * Time.deltaTime);
        // Blend is clamped to 0..1, so any speed above 1 plays the full walk animation.
        anim.SetFloat("Blend", Mathf.Clamp(currentSpeed, 0, 1), SmoothBlend, Time.deltaTime);

        //is waiting => no movement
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
            //rotation of character
            transform.rotation = Quaternion.Slerp(transform.rotation, lookTowards, rotspeed * Time.deltaTime);

            //forward movement of character
            transform.Translate(0, 0, currentSpeed * Time.deltaTime);

            //when stop is triggered through walk waypoint logic before  
            hasWaited = false;
            isWaiting = false;
            timer = 0;
        }



    }
}
