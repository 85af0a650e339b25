/*
 * Every Tick seconds, starting Tick seconds after Start, takes enemies at least Distances.y from
 * the player out of Spawner.Enemies. Each one is parked in the cache array for its ZombieHealth ID
 * and deactivated.
 */
using System.Linq;
using UnityEngine;

public class GarbageCollector : MonoBehaviour
{

    ContainerSpawner containerSpawner;
    Spawner spawner;
    Transform player;
    public short Tick;

    public Vector2 Distances;

    private void Start()
    {
        containerSpawner = ContainerSpawner.singleton;
        spawner = Spawner.singleton;
        player = PlayerController.singleton.transform;
        InvokeRepeating("Collect", Tick, Tick);
    }
    void Collect()
    {
        // ToArray takes a snapshot, so nulling slots inside the loop cannot disturb the query.
        // Squared lengths are compared, so a Distances.y of 50 means 2500.
        var farEnemies = spawner.Enemies.Where(enemy => !ReferenceEquals(enemy, null) && (player.position - enemy.position).sqrMagnitude >= Distances.y * Distances.y).ToArray();
        foreach (Transform enemy in farEnemies)
        {
            spawner.Enemies[System.Array.IndexOf(spawner.Enemies, enemy)] = null;
            short ID = enemy.GetComponent<ZombieHealth>().ID;
            short cacheIndex = spawner.GetNextEnemyEmptyIndex(ID);
            if (ID == 0) spawner.EnemiesCACHEusual[cacheIndex] = enemy.gameObject; else if (ID == 1) spawner.EnemiesCACHEinfected[cacheIndex] = enemy.gameObject;
            enemy.gameObject.SetActive(false);
        }
    }
}
