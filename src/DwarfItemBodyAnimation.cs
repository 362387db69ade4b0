/*
 * Moves a dwarf's equipped item sprites up and down in step with its breathing animation.
 * UpdateDwarfBody starts the body's breathing clip and notes a blindfold helmet,
 * UpdateBodyBreathingFrame offsets every item for a given frame, and SetBreathing turns both the
 * animator and the offsetting on or off.
 */
using UnityEngine;


public class DwarfItemBodyAnimation : MonoBehaviour
{


    // Items to update frame
    public GameObject Offhand;
    public GameObject WeaponOffhand;
    public GameObject Face;
    public GameObject Helmet;
    public GameObject WeaponMainhand;
    public GameObject Mainhand;
    public GameObject Shoulders;
    public GameObject Shield;


    private Animator _animator;

    // Body animation state
    private bool _isBreathing = true;
    private bool _hasBlindfold;

    // Frame movement
    private float[] _bodyMovement = { 0f, 0f, -1f, -2f, -1f, 0f, 0f, 0f };
    /// <summary>
    /// Indexed by the same frame number as the body table, so both keep eight entries and frameNum
    /// must be 0 to 7; frame 3 lowers body items by 2 and the helmet by 3.
    /// </summary>
    private float[] _helmetOffset = { 0f, 0f, 0f, -3f, -2f, -1f, 0f, 0f };

    public void UpdateBodyBreathingFrame(int frameNum)
    {
        if (!_isBreathing)
        {
            return;
        }

        // Item movement
        Vector3 newItemPos = transform.position;
        // Positions are rebuilt from the body's position on each call, so offsets never
        // accumulate.
        newItemPos.y += _bodyMovement[frameNum];

        Offhand.transform.position = newItemPos;
        WeaponOffhand.transform.position = newItemPos;
        Face.transform.position = newItemPos;
        WeaponMainhand.transform.position = newItemPos;
        Mainhand.transform.position = newItemPos;
        Shoulders.transform.position = newItemPos;
        Shield.transform.position = newItemPos;

        // Helmet & Blindfold movement
        Vector3 helmetPos = transform.position;

        if (_hasBlindfold)
        {
            // A blindfold follows the body offsets instead of the helmet table.
            helmetPos.y += _bodyMovement[frameNum];
        }
        else
        {
            helmetPos.y += _helmetOffset[frameNum];
        }

        Helmet.transform.position = helmetPos;
    }

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public void SetBreathing(bool value)
    {
        _isBreathing = value;
        _animator.enabled = value;
    }

    public void UpdateDwarfBody(Dwarf dwarf)
    {
        if (dwarf == null)
        {
            return;
        }

        float randomBreathingTime = Random.Range(0f, 1f); // Random breathing time
        string animToPlay = dwarf.GetBodyName() + "_breathing";
        // Starting at a random normalized time on layer 0 keeps separate dwarves breathing out of
        // step.
        _animator.Play(animToPlay, 0, randomBreathingTime);

        if (dwarf.items["Helmet"] != null)
        {
            if (dwarf.items["Helmet"].title.Contains("Blindfold"))
            {
                _hasBlindfold = true;
            }
        }
    }
}
