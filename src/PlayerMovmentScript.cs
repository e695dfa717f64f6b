/*
 * Moves a Rigidbody player with forces. Update reads the raw input axes, raycasts down to check
 * for ground, caps horizontal speed, and switches drag on while grounded and off while airborne.
 * FixedUpdate pushes the body along the orientation transform's forward and right axes. The speed
 * comes from a UI slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerMovmentScript : MonoBehaviour
{
    public Slider slider;
    [Header("movement")]
    public float moveSpeed;
    public float drag;
    [Header("grounded")]
    public float playerHeight;
    public LayerMask whatIsGround;
    bool grounded;

    public Transform orientation;

    float horizontalInput;
    float verticalInput;

    Vector3 moveDirection;

    Rigidbody rb;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        // Frozen so the applied forces move the body without tipping it over.
        rb.freezeRotation = true;
    }

    // Update is called once per frame
    void Update()
    {
        //ground check
        grounded = Physics.Raycast(transform.position, Vector3.down, ((playerHeight * 0.5f) + 0.2f), whatIsGround);

        MyInput();
        SpeedControl();

        //handle drag
        if (grounded)
            rb.drag = drag;
        else
            rb.drag = 0;

    }

    private void FixedUpdate()
    {
        MovePlayer();
    }

    private void MyInput()
    {
        horizontalInput = Input.GetAxisRaw("Horizontal");
        verticalInput = Input.GetAxisRaw("Vertical");
    }

    private void MovePlayer()
    {
        // The speed is read from the slider on each physics step, so SpeedControl in Update caps
        // speed using the value last read here.
        moveSpeed = slider.value;
        moveDirection = orientation.forward * verticalInput + orientation.right * horizontalInput;
        // Normalizing keeps diagonal input as strong as straight input. With moveSpeed 5, the
        // force is 50 in whichever direction is pressed.
        rb.AddForce(10f * moveSpeed * moveDirection.normalized, ForceMode.Force);

    }

    private void SpeedControl()
    {
        Vector3 flatVel = new Vector3(rb.velocity.x, 0f, rb.velocity.z);

        // Only x and z are capped, so falling is unaffected. For example, a velocity of (6, -2, 8)
        // with moveSpeed 5 has a flat magnitude of 10 and becomes (3, -2, 4).
        if (flatVel.magnitude > moveSpeed)
        {
            Vector3 limitedVel = flatVel.normalized * moveSpeed;
            rb.velocity = new Vector3(limitedVel.x, rb.velocity.y, limitedVel.z);
        }
    }
}
