/*
 * Spawns a floating text popup below the pointer, or below the selected UI object under a gamepad,
 * then lifts it, fades it and destroys it. Start finds the camera, sets the text and forces a
 * layout pass so the rect has its real size. It then places the popup with GetTextPosition and
 * starts the rise tween and the removal coroutine. GetTextPosition clamps against the edge fields
 * that CalculateClamping fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class InfoTextDisplay : MonoBehaviour
{
    public enum TooltipPosition
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    public float fadeOutTime = 5f;

    public string textToDisplay = "";

    public TooltipPosition tooltipPosition = TooltipPosition.BottomRight;

    private float _referenceOrthographicSize = 270f;

    private CanvasGroup _canvasGroup;

    private RectTransform _rectTransform;

    private TMP_Text _infoText;

    public Camera overrideCamera;

    public bool recalculateClamping;

    public RectTransform objectSizeReference;

    private Canvas _canvas;

    private float _xMin;

    private float _xMax;

    private float _yMin;
    private float _yMax;

    private void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        _rectTransform = (RectTransform)transform;
        _infoText = GetComponent<TMP_Text>();
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Touch)
        {
            _infoText.fontSize = 24f;
        }
    }

    private Camera _mainCamera;

    private void Start()
    {
        Scene scene = gameObject.scene;
        // Takes a MainCamera-tagged camera from this object's own scene, including inactive ones;
        // if several match, the last one enumerated wins.
        Camera[] array = FindObjectsByType<Camera>(FindObjectsInactive.Include, FindObjectsSortMode.None);
        foreach (Camera camera in array)
        {
            if (camera.CompareTag("MainCamera") && camera.gameObject.scene == scene)
            {
                _mainCamera = camera;
            }
        }

        if (_mainCamera == null)
        {
            Debug.Log("Could not find a MainCamera in the scene.");
            _mainCamera = Camera.main;
        }

        _referenceOrthographicSize = _mainCamera.orthographicSize;
        _infoText.text = textToDisplay;
        // Divides out the x scale so the glyphs keep their on-screen size: a 24 font on an object
        // scaled by 2 becomes 12.
        if (transform.localScale.x != 1f)
        {
            _infoText.fontSize /= transform.localScale.x;
        }

        // Without this rebuild the rect would not yet reflect the new text when GetTextPosition
        // reads its size.
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(_rectTransform);
        _canvasGroup.alpha = 1f;
        _rectTransform.position = GetTextPosition();
        Vector3 localPosition = _rectTransform.localPosition;
        _rectTransform.DOLocalMoveY(localPosition.y + 100f, fadeOutTime).SetEase(Ease.InQuint);
        StartCoroutine(DeleteObjectAfterDelay(fadeOutTime));
    }

    /// <summary>
    /// With the default 5 s, the text is fully visible for about 3.33 s, fades over 1.67 s, and is
    /// destroyed 0.25 s later, near 5.25 s in all.
    /// </summary>
    private IEnumerator DeleteObjectAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay * 2 / 3);
        _canvasGroup.DOFade(0f, delay * 1 / 3);
        yield return new WaitForSeconds(delay * 1 / 3);
        Destroy(gameObject,0.25f);
    }

    /// <summary>
    /// Projects viewport corners at the text's depth from the camera; the x edges come from the
    /// bottom-left and bottom-right corners, the y edges from the bottom-left and top-left corners.
    /// </summary>
    private void CalculateClamping()
    {
        float distanceFromCamera =
            Mathf.Abs(transform.position.z - _mainCamera.transform.position.z);
        _xMin = _mainCamera.ViewportToWorldPoint(new Vector3(0, 0, distanceFromCamera)).x;
        _xMax = _mainCamera.ViewportToWorldPoint(new Vector3(1f, 0, distanceFromCamera)).x;
        _yMin = _mainCamera.ViewportToWorldPoint(new Vector3(0, 0, distanceFromCamera)).y;
        _yMax = _mainCamera.ViewportToWorldPoint(new Vector3(0, 1f, distanceFromCamera)).y;
    }

    /// <summary>
    /// Left variants shift by half the width and top variants move up by the full height, so a 200
    /// by 50 rect gives (-100, 50) at TopLeft and zero at BottomRight.
    /// </summary>
    private Vector2 CalculateOffsets(float objectWidth, float objectHeight)
    {
        Vector2 result = Vector2.zero;
        switch (tooltipPosition)
        {
            case TooltipPosition.TopLeft:
                result.x = -objectWidth / 2;
                result.y = objectHeight;
                break;
            case TooltipPosition.TopRight:
                result.x = 0;
                result.y = objectHeight;
                break;
            case TooltipPosition.BottomLeft:
                result.x = -0 - (objectWidth / 2);
                result.y = 0;
                break;
            case TooltipPosition.BottomRight:
                result.x = 0;
                result.y = 0;
                break;
        }

        return result;
    }

    private Vector2 GetTextPosition()
    {
        float objectWidth = _rectTransform.rect.width;
        float objectHeight = _rectTransform.rect.height;
        if (objectSizeReference != null)
        {
            objectWidth = objectSizeReference.rect.width;
            objectHeight = objectSizeReference.rect.height;
        }

        // Adjust size based on zoom
        objectWidth *= _mainCamera.orthographicSize / _referenceOrthographicSize;
        // Start copies the reference from this same camera just before calling here, so the factor
        // is 1 at spawn.
        objectHeight *= _mainCamera.orthographicSize / _referenceOrthographicSize;

        Vector2 textPosition = Vector2.zero;
        // Under a gamepad with nothing selected, the position stays at the origin.
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            GameObject currentObject = EventSystem.current.currentSelectedGameObject;
            if (currentObject != null)
            {
                Vector2 objectWorldPosition = currentObject.transform.position;
                textPosition = new Vector2(objectWorldPosition.x, objectWorldPosition.y);
            }
        }
        else
        {
            Vector3 mousePosition = _mainCamera.ScreenToWorldPoint(Input.mousePosition);
            textPosition = new Vector2(mousePosition.x, mousePosition.y);
        }

        // The edge fields are refreshed only when this flag is set, and until then they stay at
        // zero.
        if (recalculateClamping)
        {
            CalculateClamping();
        }

        // Drops the popup by 15 units plus half its height, so the top of a centre-pivoted rect
        // sits 15 units under the anchor.
        textPosition.y -= 15 + (objectHeight / 2);

        // Clamping by half the size keeps a centre-pivoted rect inside the view on each axis.
        textPosition.x = Mathf.Clamp(textPosition.x, _xMin + (objectWidth / 2), _xMax - (objectWidth  / 2));

        textPosition.y = Mathf.Clamp(textPosition.y, _yMin + (objectHeight / 2), _yMax - (objectHeight / 2));

        return textPosition;
    }
}
