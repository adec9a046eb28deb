/*
 * Spawns FishCount fish on Start at random points in a ring around the spawner. Each fish gets a
 * random type name and a random whole-number length.
 */
using UnityEngine;

public class FishSpawner : MonoBehaviour {
    public Fish fishPrefab;
    public int FishCount = 30;
    public int minFishLength;
    public int maxFishLength;
    public float spawnRange = 20f;
    public float spawnRangeMin = 10f;
    public string[] fishTypeNames;



    void Start() {
        // Must come before spawning, because Init divides by this maximum.
        Fish.FISH_LENGTH_MAX = maxFishLength;
        for (int i = 0; i < FishCount; i++) {
            SpawnFish();
        }
    }

    public void SpawnFish() {
        // get random direction
        Vector3 forward = new Vector3(1, 0, 0) * Random.Range(spawnRangeMin, spawnRange);
        Quaternion quat = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.up);
        Vector3 forwardRot = quat * forward;
        Vector3 newPos = transform.position + forwardRot;
        newPos.y = transform.position.y;

        Fish fish = Instantiate(fishPrefab, newPos, Quaternion.identity);
        // The integer Random.Range excludes its upper bound, so lengths stay below maxFishLength
        // and FishLengthPct stays below 1.
        fish.Init(this.fishTypeNames[UnityEngine.Random.Range(0, fishTypeNames.Length)], UnityEngine.Random.Range(minFishLength, maxFishLength));
    }
}
