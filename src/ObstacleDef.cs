/*
 * Obstacle asset pairing a difficulty with a rail layout. Its TEST menu item restarts the scene's
 * CoreController with this obstacle forced, then clears the override.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ObstacleDef", menuName = "Glouton/New Obstacle Def")]
public class ObstacleDef : ScriptableObject
{
	public int difficulty;

	public CircularRailDef railDef;

	[ContextMenu("TEST")]
	public void Test() {
        var controller = FindObjectOfType<CoreController>();
        if (controller != null) {
            controller.ForceObstacle = this;
            controller.Restart();
            controller.ForceObstacle = null;
        }
    }
}
