/*
 * In playtest builds only, Ctrl+T toggles the item console. It fades the panel out when open, or
 * marks it as a free market and activates it when closed. CheatConsole reads isFreeMarket in
 * Start, which runs only on the first activation.
 */
using OPS.AntiCheat;
using UnityEngine;

public class CheatConsoleControl : MonoBehaviour
{
    public GameObject cheatConsole;

    private ObjectFadeInOutAnimations _cheatConsoleFade;
    private CheatConsole _cheatConsole;

    private void Awake()
    {
        _cheatConsoleFade = cheatConsole.GetComponent<ObjectFadeInOutAnimations>();
        _cheatConsole = cheatConsole.GetComponent<CheatConsole>();
    }

    void Update()
    {
        if ((bool)MainManager.IS_PLAYTEST == false)
        {
            return;
        }

        // Either Control key counts. T must be newly pressed this frame, so holding it does not
        // toggle repeatedly.
        bool ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
        bool t = Input.GetKeyDown(KeyCode.T);

        if (ctrl && t)
        {
            if (cheatConsole.activeInHierarchy == true)
            {
                _cheatConsoleFade.PanelFadeOut();
            }
            else
            {
                _cheatConsole.isFreeMarket = true;
                cheatConsole.SetActive(true);
            }
        }
    }
}
