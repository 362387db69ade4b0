// Stand-in for the Rewired input library's Unity UI event system: it behaves as the engine's EventSystem.
namespace Rewired.Integration.UnityUI
{
    public class RewiredEventSystem : UnityEngine.EventSystems.EventSystem { }
}
