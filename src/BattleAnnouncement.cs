/*
 * Shows a short text announcement near the camera that grows, then shrinks while drifting upward,
 * then fades out and destroys itself. Awake places it and parents it to the camera, and
 * SetupAnnouncement stores the text and colour. Start then pushes the stored text into the mesh,
 * so setup has to happen before the first frame.
 */
using UnityEngine;
using TMPro;

public class BattleAnnouncement : MonoBehaviour
{
    public int priority;
    
    private string _displayText = "";
    private const float DISAPPEAR_TIMER_MAX = 2.5f;
    private float disappearTimer;

    private TextMeshPro textMesh;
    private float moveYSpeed = 0.5f;

    private Color _textColor;

    /// <summary>
    /// Shared across all announcements and increased on each setup, so each newer announcement
    /// draws above earlier ones.
    /// </summary>
    private static int sortingOrder;

    private void Awake()
    {
        textMesh = transform.GetComponent<TextMeshPro>();

        _textColor = Color.white;
        // Starts half a unit above the camera at z = 1 and follows the camera as its child.
        var cameraPos = GameObject.Find("Main Camera").transform.position;
        cameraPos.y += 0.5f;
        cameraPos.z = 1;
        transform.position = cameraPos;
        transform.SetParent(Camera.main.transform);
    }

    private void Start()
    {
        textMesh.SetText(_displayText);
    }

    public void SetupAnnouncement(string displayText, Color textColorNew, string formatString = "")
    {
        this._displayText = formatString + displayText;

        moveYSpeed = 0.3f;
        disappearTimer = DISAPPEAR_TIMER_MAX;
        textMesh.fontSize = 1f;
        textMesh.color = textColorNew;

        _textColor = textColorNew;

        sortingOrder++;
        textMesh.sortingOrder = sortingOrder;
    }

    private void Update()
    {
        // For the first 0.5 s of the 2.5 s timer the text grows by 2 units of scale per second.
        // After that it shrinks at 0.3 per second and rises.
        if (disappearTimer > DISAPPEAR_TIMER_MAX - 0.5f)
        {
            var increaseScaleAmount = 2f;
            transform.localScale += Vector3.one * increaseScaleAmount * Time.deltaTime;
        }
        else if (disappearTimer > 0)
        {
            var decreaseScaleAmount = 0.3f;
            transform.localScale -= Vector3.one * decreaseScaleAmount * Time.deltaTime;

            transform.position += new Vector3(0, moveYSpeed * Time.deltaTime);
        }
        else
        {
            transform.position += new Vector3(0, moveYSpeed * Time.deltaTime);
        }

        disappearTimer -= Time.deltaTime;
        // Once the timer runs out, alpha drops by 0.5 per second, so text at full alpha takes
        // about 2 more seconds before it is destroyed.
        if (disappearTimer < 0)
        {
            var fadeStartSpeed = 0.5f;
            _textColor.a -= fadeStartSpeed * Time.deltaTime;
            textMesh.color = _textColor;
            if (_textColor.a < 0)
            {
                Destroy(gameObject);
            }
        }
    }
}
