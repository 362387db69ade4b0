/*
 * Keeps distance signposts ahead of a scrolling parent by creating them in blocks of 100 units as
 * the object moves. Awake covers positions -100 to 100. Update reads how far the object has moved
 * and adds a new block when it nears the right or left edge of what already exists.
 */
using UnityEngine;

public class TileObjectPlacer : MonoBehaviour
{
    public GameObject signpostPrefab;

    int _rightmostPosition = 0;
    int _leftmostPosition = -100;

    void Awake()
    {
        // Each call places 11 signposts, at posX, posX+10, and so on up to posX+100. These two
        // calls therefore cover -100 to 0 and 0 to 100.
        PlaceSignpostsAfterPositionX(-100);
        PlaceSignpostsAfterPositionX(0);
    }

    // Update is called once per frame
    void Update()
    {
        // The object moves left as progress increases, so the negated local x is used as the
        // distance travelled.
        float position = transform.localPosition.x * -1f;

        // For example, once position passes 80 (0 + 80), _rightmostPosition becomes 100 and
        // signposts for 100 to 200 are added. At most one block is added per frame.
        if (position > _rightmostPosition + 80)
        {
            _rightmostPosition += 100;
            PlaceSignpostsAfterPositionX(_rightmostPosition);
        }
        else if (position < _leftmostPosition + 20)
        {
            // For example, once position drops below -80 (-100 + 20), _leftmostPosition becomes
            // -200 and signposts for -200 to -100 are added.
            _leftmostPosition -= 100;
            PlaceSignpostsAfterPositionX(_leftmostPosition);
        }
    }

    void PlaceSignpostsAfterPositionX(float posX)
    {
        for (int i = 0; i <= 10; i++)
        {
            int position = Mathf.RoundToInt(i * 10 + posX);
            PlaceSignpost(new Vector3(position, -0.56f, 10), position);
        }
    }

    void PlaceSignpost(Vector3 position, int distance)
    {
        // Each sign is parented to this transform, so it scrolls with the object.
        GameObject sign = Instantiate(signpostPrefab, position, Quaternion.identity, transform);
        sign.GetComponent<Signpost>().SetDistance(distance);
    }
}
