/*
 * Pins the object each frame to the mouse pointer's world x and y, as seen through the override
 * camera or else the main camera.
 */
using UnityEngine;

public class RuneFollowMouse : MonoBehaviour
{
    public Camera overrideCamera;

    private Camera _mainCamera;

    void Awake()
    {
        if(overrideCamera != null)
        {
            _mainCamera = overrideCamera;
        }
        else
        {
            _mainCamera = Camera.main;
        }
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    void LateUpdate()
    {
        var screenPoint = _mainCamera.ScreenToWorldPoint(Input.mousePosition);
        // Assigning a Vector2 sets z to 0.
        var followPosition = new Vector2(screenPoint.x, screenPoint.y);

        transform.position = followPosition;
    }
}
