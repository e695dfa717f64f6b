/*
 * Mouse-look for a first-person camera. Each frame it scales raw mouse motion by the options
 * slider, then turns the camera in pitch and yaw and turns orientation in yaw only.
 */
using Mono.Data.Sqlite;
using UnityEngine;
using UnityEngine.UI;

public class CameraMovement : MonoBehaviour
{
    public Slider slider;
    float sens;
    public float minHeight = 128f;
    public Transform orientation;

    float xRotation;
    float yRotation;
    // Start is called before the first frame update
    void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
       
    }

    // Update is called once per frame
    void Update()
    {
        // Sensitivity is the slider value times 100, so 0.5 gives 50.
        sens = slider.value * 100;
        float mouseX = Input.GetAxisRaw("Mouse X") * Time.deltaTime * sens;
        float mouseY = Input.GetAxisRaw("Mouse Y") * Time.deltaTime * sens;

        yRotation += mouseX;
        xRotation -= mouseY;

        // Pitch is clamped to ±90 degrees so the view cannot flip over.
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);

        transform.rotation = Quaternion.Euler(xRotation, yRotation, 0f);
        orientation.rotation = Quaternion.Euler(0f, yRotation, 0f); 

        
    }
}
