/*
 * Floating combat text that rises, pops in, fades and then deactivates itself so it can be reused.
 * The three Setup methods reset an instance for a damage number, a heal number or a label.
 * UpdateNumber folds further hits into a live damage number, enlarging it and extending its life,
 * and CanUseOldObject tells a caller whether that is still possible. Numbers shorter than
 * maxDigits stay invisible. A static counter raises the sorting order on each setup so newer
 * popups draw on top.
 */
using System;
using TMPro;
using UnityEngine;

public class NumberPopup : MonoBehaviour
{
    [HideInInspector]
    public const float DISAPPEAR_TIMER_MAX_NUMBER = 1.5f;

    [HideInInspector]
    public const float DISAPPEAR_TIMER_MAX_TEXT = 0.75f;

    TextMeshPro _textMesh;

    int _currentNumber;
    int _numberCounter;

    float _disappearTimer;
    float _disappearTimerMax;
    float _overTime;

    float moveYSpeed = 0.5f;

    Color _textColor;

    static int sortingOrder = 0;

    int _maxDigits;

    bool _isDisappearing = false;

    bool _shakeTriggered = false;

    int _screenShakeThreshold;

    private void Awake()
    {
        _textMesh = transform.GetComponent<TextMeshPro>();
        // This is the hit count at which UpdateNumber returns true once. It starts at 10 at level
        // 0 and never exceeds 25.
        _screenShakeThreshold = Mathf.Min(25, 10 + Mathf.CeilToInt(MainManager.Instance.level / 50));
    }

    public void SetupDamage(int damageAmount, bool isCrit, bool isPlayer, int maxDigits)
    {
        transform.localScale = Vector3.one;

        _currentNumber = damageAmount;
        _numberCounter = 1;
        _overTime = 0f;
        _maxDigits = maxDigits;

        _textMesh.SetText(UIHelpers.NumberToDisplayString(damageAmount));

        moveYSpeed = UnityEngine.Random.Range(0.4f, 0.8f);

        _disappearTimer = DISAPPEAR_TIMER_MAX_NUMBER;
        _disappearTimerMax = _disappearTimer;
        _isDisappearing = false;

        _textMesh.fontSize = 1f;

        _textColor = Color.yellow; // from tools

        if (isCrit)
        {
            _textMesh.fontSize += 0.2f;
            _textColor = new Color(1f, 0.5f, 0f); // orange
        }

        if (isPlayer)
        {
            _textColor = Color.red;
        }

        // A number with too few digits is hidden with a clear color. For example, with maxDigits
        // 3, a hit of 42 stays hidden until UpdateNumber pushes the total to 100.
        if (_currentNumber.ToString().Length >= _maxDigits)
        {
            _textMesh.color = _textColor;
        }
        else
        {
            _textMesh.color = Color.clear;
        }

        sortingOrder++;
        _textMesh.sortingOrder = sortingOrder;
    }

    /// <summary>
    /// Adds a hit to this popup and returns true only the first time the hit count reaches the
    /// shake threshold. While the total has fewer than maxDigits digits it returns early with
    /// false, leaving the count, font size and lifetime untouched.
    /// </summary>
    public bool UpdateNumber(int amount, bool isCrit, bool isDoT = false)
    {
        _currentNumber += amount;

        if (_currentNumber.ToString().Length >= _maxDigits)
        {
            _textMesh.color = _textColor;
        }
        else
        {
            return false;
        }

        // too much time passes between triggers while showing 1 digit
        _overTime += 0.1f;
        // Each visible update extends the lifetime by 0.1 s, and the total extension is capped at
        // 1.5 s in Update's expiry check.
        if (_overTime > DISAPPEAR_TIMER_MAX_NUMBER)
        {
            _overTime = DISAPPEAR_TIMER_MAX_NUMBER;
        }

        _textMesh.SetText(UIHelpers.NumberToDisplayString(_currentNumber));

        var fontSize = _textMesh.fontSize;

        if (!isDoT)
        {
            _numberCounter += 1;

            fontSize += 0.1f;

            if (isCrit)
            {
                fontSize += 0.1f;
            }

            // The font grows by 0.1 per hit, plus another 0.1 on a crit, up to size 3. DoT ticks
            // change the text but not the size or the hit count.
            if (fontSize > 3f)
            {
                fontSize = 3f;
            }
        }

        _textMesh.fontSize = fontSize;

        // Once the threshold has been reached, every later call returns false.
        if (_shakeTriggered)
        {
            return false;
        }

        var sticky = false;
        if (_numberCounter >= _screenShakeThreshold)
        {
            sticky = true;
            _shakeTriggered = true;
        }

        return sticky;
    }

    public void SetupHeal(int healAmount, bool isCrit, int maxDigits)
    {
        transform.localScale = Vector3.one;

        _maxDigits = maxDigits;

        _currentNumber = healAmount;

        _textMesh.SetText(UIHelpers.NumberToDisplayString(healAmount));

        moveYSpeed = UnityEngine.Random.Range(0.4f, 0.8f);

        _disappearTimer = DISAPPEAR_TIMER_MAX_NUMBER;
        _disappearTimerMax = _disappearTimer;
        _isDisappearing = false;

        _textMesh.fontSize = 1f;

        if (isCrit)
        {
            _textMesh.fontSize += 0.2f;
        }

        _textColor = Color.green; // from tools

        _textMesh.color = _textColor;

        if (_currentNumber.ToString().Length >= _maxDigits)
        {
            _textMesh.color = _textColor;
        }
        else
        {
            _textMesh.color = Color.clear;
        }

        sortingOrder++;
        _textMesh.sortingOrder = sortingOrder;
    }

    public void SetupText(string displayText, Color textColor)
    {
        transform.localScale = Vector3.one;

        _textMesh.SetText("<cspace=-0.1em>" + displayText);

        moveYSpeed = UnityEngine.Random.Range(0.1f, 0.5f);

        _disappearTimer = DISAPPEAR_TIMER_MAX_TEXT;
        _disappearTimerMax = _disappearTimer;
        _isDisappearing = false;

        _textMesh.fontSize = 1f;

        _textMesh.color = textColor;
        _textColor = textColor;

        sortingOrder++;
        _textMesh.sortingOrder = sortingOrder;
    }

    void Update()
    {
        transform.position += new Vector3(0, moveYSpeed) * Time.deltaTime;

        // With a 1.5 s damage timer, the popup grows by 4 per second for the first 0.25 s (about
        // scale 1 to 2). It shrinks back for the next 0.25 s, then snaps to scale 1.
        if (_disappearTimer > _disappearTimerMax - 0.25f)
        {
            // use appearance effect
            var appearanceSpeed = 4f;
            transform.localScale += Vector3.one * appearanceSpeed * Time.deltaTime;
        }
        else if (_disappearTimer > _disappearTimerMax - 0.5f)
        {
            // first revert the appearance effect
            var unAppearanceSpeed = 4f;
            transform.localScale -= Vector3.one * unAppearanceSpeed * Time.deltaTime;
        }
        else
        {
            // normal scale
            transform.localScale = Vector3.one;
        }

        _disappearTimer -= Time.deltaTime;

        // After fading starts, _isDisappearing keeps it going even if UpdateNumber later adds to
        // _overTime.
        if (_isDisappearing || _disappearTimer + _overTime < 0f)
        {
            _isDisappearing = true;

            if (_textMesh.color == Color.clear)
            {
                // don't waste CPU computing colors with no effect, if it's already clear
                gameObject.SetActive(false);
                return;
            }

            var disappearSpeed = 3f;

            // Alpha falls by 3 per second, so an opaque popup fades out in about a third of a
            // second and then deactivates.
            _textColor.a -= disappearSpeed * Time.deltaTime;
            _textMesh.color = _textColor;

            if (_textColor.a < 0f)
            {
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns true only for an active instance that has not started fading and whose timer plus
    /// extension has not yet run out.
    /// </summary>
    public bool CanUseOldObject()
    {
        if (!gameObject.activeSelf || _isDisappearing)
        {
            return false;
        }

        return (_disappearTimer + _overTime) >= 0f;
    }
}
