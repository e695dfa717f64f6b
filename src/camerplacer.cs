using UnityEngine;

/// <summary>
/// Moves the camera holder onto the target each frame, so it follows position only, not rotation.
/// </summary>
public class camerplacer : MonoBehaviour
{
    public Transform cameraPosition;

    // Update is called once per frame
    void Update()
    {
        transform.position = cameraPosition.position;
    }
}
