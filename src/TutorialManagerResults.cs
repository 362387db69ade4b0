/*
 * Drives the results-screen step of the tutorial. While a tutorial runs, it shows an info panel
 * and a pointing arrow, then waits for an "item" click reported through ButtonClicked before
 * ending the tutorial and saving that setting. The first instance becomes the static Instance and
 * later ones destroy themselves. Outside a tutorial the object is deactivated and Instance stays
 * null, so callers such as the loot items check IsTutorial first.
 */
using UnityEngine;

public class TutorialManagerResults : MonoBehaviour {

    public static TutorialManagerResults Instance;

    public GameObject infoPanelResults;

    private GameObject _indicatorArrowPrefab;
    private GameObject _indicatorArrow;

    private int _startTutorialNumber;

    private void Awake() {
        if (Instance != null) {
            Destroy(gameObject);
            return;
        }

        if (!MainManager.Instance.IsTutorial()) {
            gameObject.SetActive(false);
            Instance = null;
            return;
        }

        Instance = this;

        _indicatorArrowPrefab = Resources.Load<GameObject>("Prefabs/IndicatorArrow");
        // Records the tutorial step at load; ButtonClicked reacts only while MainManager still
        // reports this same step.
        _startTutorialNumber = MainManager.Instance.tutorialNumber;
    }

    private void Start() {
        infoPanelResults.SetActive(true);

        PlaceIndicatorArrow(new Vector3(226, -80, 0f), 180f);
    }

    public bool ButtonClicked(string buttonName) {

        // Returns true only when the click is consumed, that is, the step is unchanged and the
        // button is "item"; the panel and arrow are then removed and the tutorial ends.
        if (MainManager.Instance.tutorialNumber == _startTutorialNumber) {
            if (buttonName == "item") {
                infoPanelResults.SetActive(false);
                RemoveCurrentIndicatorArrow();
                FinishTutorial();

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Static so it can end the tutorial without an instance; it sets the step to 0 and persists
    /// showTutorial as "off".
    /// </summary>
    public static void FinishTutorial() {

        MainManager.Instance.tutorialNumber = 0;

        SaveDataManager.Instance.playerSettings.showTutorial = "off";
        SaveDataManager.Instance.SavePlayerSettings();
    }

    // UTILS

    /// <summary>
    /// Place indicator arrow on whatever parent is given. If parent is null, it will be placed on the root object.
    /// </summary>
    private void PlaceIndicatorArrow(Vector3 position, float rotation = 0f, Transform parent = null) {

        if (_indicatorArrow != null) { // remove an arrow if one already exists (this shoudl not happen)
            RemoveCurrentIndicatorArrow();
        }

        if (parent == null) {
            parent = transform;
        }

        _indicatorArrow = Instantiate(_indicatorArrowPrefab);
        _indicatorArrow.transform.SetParent(parent);
        // SetParent keeps the world transform by default, which can alter the local scale, so the
        // scale is reset to 1; the position that follows is in world space.
        _indicatorArrow.transform.localScale = new Vector3(1, 1, 1);
        _indicatorArrow.transform.position = position;
        if (rotation != 0) {
            _indicatorArrow.transform.Rotate(new Vector3(0, 0, rotation));
        }
    }

    private void RemoveCurrentIndicatorArrow() {
        if (_indicatorArrow != null) {
            Destroy(_indicatorArrow);
        }
        // Cleared even when already null, so later checks see no arrow.
        _indicatorArrow = null;
    }
}
