/*
 * Picks random spawn positions within a flat disc of the given radius around this object.
 */
using UnityEngine;

public class SpawnPoint: MonoBehaviour
{
    [SerializeField] private float radius;

    //----------------------------------------------------------------------------------------------------------------
    public Vector3 GetRandomSpawnPos()
    {
        var delta = Random.insideUnitCircle;
        // The circle's x and y become world X and Z, so the height always matches the spawn point.
        return transform.position + new Vector3(delta.x, 0f, delta.y) * radius;
    }

    //----------------------------------------------------------------------------------------------------------------
    private void OnDrawGizmos()
    {
    }
}
