using UnityEngine;

public class TeamHealthbar : MonoBehaviour
{
    private Vector3 _barScale;
    private Transform _bar;
    private float _maxValue;

    public TeamManager teamManager;

    private static float UPDATE_INTERVAL = 0.2f;
    private float _updateTimer;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        _bar = transform.Find("Bar");
        // The bar's starting x scale counts as full health.
        _barScale = _bar.localScale;
        _maxValue = _barScale.x;
    }

    // Update is called once per frame
    void Update()
    {
        _updateTimer = _updateTimer - Time.deltaTime;
        // Health is read at most every 0.2 seconds; the first frame updates at once because the
        // timer starts at zero.
        if (_updateTimer > 0f) return;
        _updateTimer = UPDATE_INTERVAL;

        float perc = teamManager.GetCurrentTeamHealthPerc();

        // The percentage is a fraction, e.g. 0.5 on a full scale of 2 gives an x scale of 1.
        _barScale.x = _maxValue * perc;
        _bar.localScale = _barScale;
    }
}
