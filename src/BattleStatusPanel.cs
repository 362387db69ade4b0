/*
 * Moves the panel's world y to -0.64 at start, keeping x.
 */
using UnityEngine;

public class BattleStatusPanel : MonoBehaviour
{
    private void Start()
    {
        Vector2 pos = transform.position;
        pos.y = -0.64f;
        transform.position = pos;
    }
}
