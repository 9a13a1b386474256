/*
 * Spawns enemy waves on a timer. SpawnRandom picks one spawn point per wave, places each enemy at
 * a random offset around it, and makes every strongAttackerAfter-th spawn the second prefab. It
 * wires each enemy to the shared target and resource manager, raises its maximum health, and grows
 * the wave size.
 */
using System;
using UnityEngine;

public class SpawnManager : MonoBehaviour
{
    public int wave = 0;
    public GameObject[] spawnPoints;
    public GameObject target;
    public GameObject[] spawnObjects = new GameObject[2];
    public int timeToFirstAttack;
    public int attackIntervall;
    public int enemiesPerIntervall;
    public int enemiesPerIntervalOffSet = 3;
    public int spawnRadius;
    public int strongAttackerAfter;

    private int _counterForStrongMob = 0;
    public ResourceManager resourceManager;

    // Start is called before the first frame update
    void Start()
    {
        // The first wave comes after timeToFirstAttack seconds, then one every attackIntervall
        // seconds.
        InvokeRepeating("SpawnRandom",timeToFirstAttack,attackIntervall);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SpawnRandom()
    {
        wave += 1;
        // The integer Range excludes the upper bound, so every spawn point can be picked.
        int spawnArea = UnityEngine.Random.Range(0, spawnPoints.Length);

        for (int i = 0; i < enemiesPerIntervall; i++)
        {
            int chose = 0;
            // The counter carries across waves. With strongAttackerAfter 3, the 4th spawn is
            // strong, then every 3rd after it, because the counter resets to 0 and then increments
            // to 1.
            if (_counterForStrongMob >= strongAttackerAfter)
            {
                _counterForStrongMob = 0;
                chose = 1;
            }
            SpawnEnemy(spawnObjects[chose], spawnPoints[spawnArea]);
            _counterForStrongMob++;
        }

        // Example: 5 enemies with offset 3 gives waves of 5, 8, 11.
        enemiesPerIntervall += enemiesPerIntervalOffSet;
    }

    public void SpawnEnemy(GameObject cloneObject, GameObject spawnArea)
    {
        Vector3 position = spawnArea.transform.position;
        // The integer Range gives offsets from -spawnRadius to spawnRadius - 1.
        position.x = position.x + UnityEngine.Random.Range(-spawnRadius, spawnRadius);
        position.y = position.y + UnityEngine.Random.Range(-spawnRadius, spawnRadius);
        
        GameObject enemy = Instantiate(cloneObject,position, Quaternion.identity);
        enemy.GetComponent<EnemyAI>().target = target.transform;
        enemy.GetComponent<Generator>().resourceManager = this.resourceManager;
        // Health scaling raises the spawned instance's maximum, which its Start then fills.
        enemy.GetComponent<Utils.DestroyableObject>().healthMaximum *= 1.2f;

    }
    
}
