/*
 * Shows a signed distance on a sign: the sprite faces left for negative values and right
 * otherwise. The text shows the magnitude, or, outside endless battles, a skull once the distance
 * nears the decimate distance.
 */
using TMPro;
using UnityEngine;

public class Signpost : MonoBehaviour
{
    private TextMeshPro _textMesh;
    private SpriteRenderer _spriteRenderer;

    public Sprite spriteLeft, spriteRight;
    public GameObject skullObject;

    private void Awake()
    {
        _textMesh = transform.GetComponentInChildren<TextMeshPro>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void SetDistance(int distance)
    {
        Vector3 position = _textMesh.transform.localPosition;
        // A negative distance nudges the text 0.08 to the right, and the skull later takes this
        // shifted position.
        if (distance < 0)
        {
            position.x += 0.08f;
            _textMesh.transform.localPosition = position;

            _spriteRenderer.sprite = spriteLeft;
        }
        else
        {
            _spriteRenderer.sprite = spriteRight;
        }

        int absoluteDistance = Mathf.Abs(distance);

        // For example, a distance of -7 gives 7, and the skull replaces the text once that reaches
        // DECIMATE_DISTANCE minus one.
        if(MainManager.Instance.battleType != MainManager.BattleType.Endless && absoluteDistance >= CombatStats.DECIMATE_DISTANCE - 1)
        {
            _textMesh.SetText(""); 
            skullObject.SetActive(true);
            skullObject.transform.localPosition = position;
        }
        else
        {
            _textMesh.SetText(UIHelpers.NumberToDisplayString(absoluteDistance));
        }
    }
}
