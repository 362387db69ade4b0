/*
 * Runs the battlefield part of the tutorial, which teaches the pause button. The object exists
 * only while a tutorial is active. Awake enforces a single instance and records which tutorial
 * step was current at load. Start shows an info panel and, after half a second, points an arrow at
 * the pause button and freezes game time. ButtonClicked completes the step when "pause" is pressed
 * while that step is still current, removing the panel and the arrow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManagerBattlefield : MonoBehaviour
{
    public static TutorialManagerBattlefield Instance;

    private GameObject _indicatorArrowPrefab;
    private GameObject _indicatorArrow;
    private int _startTutorialNumber;
    private void Awake()
    {
        if (Instance != null)
        {
            // A second copy destroys its own object and leaves the existing Instance in place.
            Destroy(this.gameObject);
        }
        else
        {
            if (!MainManager.Instance.IsTutorial())
            {
                // Outside a tutorial the object is deactivated, so its Start never runs and
                // Instance stays null for callers to check.
                this.gameObject.SetActive(false);
                Instance = null;
                return;
            }

            Instance = this;
            _indicatorArrowPrefab = Resources.Load<GameObject>("Prefabs/IndicatorArrow");
            // This step number is kept so that ButtonClicked acts only while the tutorial has not
            // moved past it.
            _startTutorialNumber = MainManager.Instance.tutorialNumber;
        }
    }

    IEnumerator PauseGame()
    {
        // The wait uses scaled time, so it must happen before timeScale is set to 0 just below.
        yield return new WaitForSeconds(0.5f);
        PlaceIndicatorArrow(new Vector3(0, 32, 0), 0, pauseButtonTransform);
        Time.timeScale = 0;
    }

    public GameObject infoPanelPause;
    public Transform pauseButtonTransform;



    // Start is called before the first frame update
    void Start()
    {
        // The info panel appears right away, while the arrow and the pause follow 0.5 seconds
        // later in the coroutine.
        StartCoroutine(PauseGame());
        infoPanelPause.SetActive(true);
    }

    public bool ButtonClicked(string buttonName)
    {
        // Once the step has advanced, every click falls through and returns false.
        if (MainManager.Instance.tutorialNumber == _startTutorialNumber)
        {
            if (buttonName == "pause")
            {
                infoPanelPause.SetActive(false);
                RemoveCurrentIndicatorArrow();

                MainManager.Instance.TryCompleteTutorialStep(_startTutorialNumber);

                // Returning true tells the caller that the click was used by the tutorial step.
                return true;
            }
        }

        return false;
    }

    private void PlaceIndicatorArrow(Vector3 position, float rotation = 0, Transform parent = null)
    {
        if (_indicatorArrow != null)
            RemoveCurrentIndicatorArrow();

        // With no parent given, the arrow is placed under this manager's transform.
        if (parent == null)
            parent = transform;

        _indicatorArrow = GameObject.Instantiate(_indicatorArrowPrefab);
        _indicatorArrow.transform.SetParent(parent);
        // The scale is set after SetParent, which by default keeps the world transform, so the
        // arrow ends at unit scale under any parent.
        _indicatorArrow.transform.localScale = new Vector3(1f, 1f, 1f);
        _indicatorArrow.transform.localPosition = position;
        // The arrow is rotated around z only when a non-zero angle is given.
        if (rotation != 0f)
            _indicatorArrow.transform.Rotate(new Vector3(0f,0f,rotation));


        // Unscaled time keeps the arrow animating while timeScale is 0 during the pause step.
        _indicatorArrow.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
    }

    private void RemoveCurrentIndicatorArrow()
    {
        if (_indicatorArrow != null)
            Destroy(_indicatorArrow);
        // Destroy takes effect at the end of the frame. Clearing the field right away means later
        // checks treat the arrow as gone.
        _indicatorArrow = null;
    }

}
