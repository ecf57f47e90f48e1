// Plain stand-in for the game engine's event system (UnityEngine.EventSystems.EventSystem); only what the game and the host call.
// No pointer is ever over UI: the host presses buttons, toggles and fields by name, never through a screen
// touch, so IsPointerOverGameObject answers false and every touch reaches the game.
namespace UnityEngine.EventSystems
{
    /// <summary>The scene's event system: the last one enabled is current.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        void OnEnable()
        {
            current = this;
        }

        public bool IsPointerOverGameObject() { return false; }
    }
}
