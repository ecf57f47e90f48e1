/*
 * Throws a burst of currency eatables out of this transform. Spawn spreads count objects over
 * spawnDuration after initDelay. Each one starts at a random local offset and flies along a
 * randomly tilted up direction at a random speed under gravity. Every eatable is passed to the
 * caller's callback for extra setup.
 */
using System;
using System.Collections;
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.Pooling;
using UnityEngine;

public class CurrencySpawner : MonoBehaviour
{
    [SerializeField] private float minSpeed;

    [SerializeField] private float maxSpeed;
    
    [SerializeField] private float initDelay;

    [SerializeField] private float spawnDuration = 1.0f;

    [SerializeField] private Vector3 randomDeltaMax;

    [SerializeField] private Vector3 randomAddRotMax;

    private float spawnDelay;
    
    public void Spawn(CoreDef coreDef, int count, Action<Eatable> spawnedCallback)
    {
        // For example, a duration of 1 over 4 coins spaces them 0.25 s apart. A count of 0 divides
        // to infinity, but the loop then spawns nothing.
        spawnDelay = spawnDuration / count;
        
        StartCoroutine(SpawnRoutine(coreDef, count, spawnedCallback));
    }

    /// <summary>
    /// Runs on this component, so it stops if the component or its object is disabled or
    /// StopAllCoroutines is called on it.
    /// </summary>
    private IEnumerator SpawnRoutine(CoreDef def, int count, Action<Eatable> onSpawn)
    {
        // Taken before the first wait, so a later Spawn does not change this routine's delay.
        var delay = spawnDelay;
        yield return new WaitForSeconds(initDelay);
        
        for (int i = 0; i < count; i++)
        {
            var eatable = PoolsManager.InstantiatePrefab(def.eatableCurrencyPrefab, transform);

            // Offset on each axis lies within plus or minus randomDeltaMax, relative to the
            // spawner.
            eatable.transform.localPosition = new Vector3(
                UnityEngine.Random.Range(-randomDeltaMax.x, randomDeltaMax.x),
                UnityEngine.Random.Range(-randomDeltaMax.y, randomDeltaMax.y),
                UnityEngine.Random.Range(-randomDeltaMax.z, randomDeltaMax.z)
            );

            eatable.gameObject.SetActive(true);
        
            var direction = transform.up;
        
            var rand = Quaternion.Euler(
                UnityEngine.Random.Range(-randomAddRotMax.x, randomAddRotMax.x),
                UnityEngine.Random.Range(-randomAddRotMax.y, randomAddRotMax.y),
                UnityEngine.Random.Range(-randomAddRotMax.z, randomAddRotMax.z)
                );
            
            // Tilts this spawner's up axis by up to randomAddRotMax degrees per axis.
            direction = rand * direction;
            
            eatable.Setup(EatableType.CURRENCY);
        
            eatable.SetActive();
        
            eatable.Body.velocity = direction * UnityEngine.Random.Range(minSpeed, maxSpeed);
        
            eatable.Body.useGravity = true;
        
            onSpawn.Invoke(eatable);
            
            yield return new WaitForSeconds(delay);
        }
    }
}
