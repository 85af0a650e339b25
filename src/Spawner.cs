/*
 * A self-restarting coroutine waits a random delay, then may spawn an enemy near the player.
 * ShouldSpawn gates each attempt; Spawn picks kind 0 or 1, raycasts for a ground point in a ring
 * around the player, and reuses a pooled instance of that kind or instantiates the prefab. Each
 * enemy fills the first null slot of Enemies, and its ZombieHealth gets that slot number. Start
 * sizes Enemies and both pools before the first attempt.
 */
using System.Linq;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public static Spawner singleton { get; private set; }
    void Awake() => singleton = this;
    public GameObject[] PossibleEnemies;
    
    [Tooltip("МИН и МАКС времена, через которое может заспавнится враг")]
    public Vector2 Times;

    [Tooltip("Макс кол-во врагов, которое может быть на расстоянии Distance.x от игрока")]
    public float MaxAmount = 5;
    public float CurrentMaxAmount = 5;
    [Tooltip("Массив всех врагов на сцене")]
    public int AMOUNT;
    public Transform[] Enemies;
    [Tooltip("МИН и МАКС расстояния от игрока, на котором может спавниться враг")]
    public Vector2 Distance;

    [Space]
    public GameObject[] EnemiesCACHEusual;
    public GameObject[] EnemiesCACHEinfected;

    GameObject enemy;
    short enemycached;

    float x;
    float y;
    float z;
    float radius;

    bool s = true;
    public float timeFactor = 1;
    [SerializeField]float Time;
    public short index;

    void Start()
	{
        CurrentMaxAmount = MaxAmount;
        Enemies = new Transform[AMOUNT];
        EnemiesCACHEusual = new GameObject[60];
        EnemiesCACHEinfected = new GameObject[20];

        StartCoroutine(GetTime());
    }

	public System.Collections.IEnumerator GetTime()
    {
		s = false;
        // Farther from Gap means a longer wait. At distance 150, mlt is 1 and the delay falls
        // within Times; at 75, mlt is 2 and both bounds halve. The 3 second clamp applies before
        // timeFactor.
        float mlt = 150 / Mathf.Clamp(Gap.singleton.GetDistance(PlayerController.singleton.transform.position), 1, 1000);
        Time = Mathf.Clamp(Random.Range(Times.x / mlt, Times.y / mlt), 0, 3f) * timeFactor;

        // A zero delay returns without restarting GetTime, so spawning stops.
        if (Time == 0) yield break;

        yield return new WaitForSeconds(Time);

		if (ShouldSpawn()) Spawn();
		s = true;

		StartCoroutine(GetTime());
    }

    public bool ShouldSpawn()
    {
        if (getIndex() == -1 || Lift.singleton.IsInBunker) return false;
		float calc = 0.5f;
		// Counts only active enemies within Distance.x of the player; reaching the cap sets calc
		// to 0, which can never beat the threshold.
		if (Enemies.Where(x => x != null && x.gameObject.activeSelf && (PlayerController.singleton.transform.position - x.transform.position).sqrMagnitude <= Distance.x * Distance.x).ToArray().Length >= CurrentMaxAmount)
		{
			calc = 0;
		}
		else
		{
			calc = 0.8f;
		}
        // The threshold lies between 0.45 and 0.70. Under the cap, a condition above 3 gives 0.52,
        // which passes about 28% of the time; otherwise 0.96 always passes.
        if (PlayerHealth.singleton.GetCondition() > 3) calc *= 0.65f;
		else calc *= 1.2f;
		return calc > 0.6f + Random.Range(-0.15f, 0.10f);
    }
	public short GetEnemy()
	{
		// Random.Range on ints excludes 6, so kind 1 comes up one time in six.
		return new short[6]
		{
			0,
			0,
			0,
			0,
			0,
			1
		}[Random.Range(0, 6)];
	}
	public Vector3 GetPosition()
    {
        float minDistance = Distance.x;
        if (PlayerHealth.singleton.GetCondition() > 3) minDistance *= 2; 

        radius = Random.Range(minDistance, Distance.y);

        // One angle in degrees for x and z, so radius is the true distance.
        float angle = Random.Range(0, 360) * Mathf.Deg2Rad;
        x = radius * Mathf.Sin(angle) + PlayerController.singleton.transform.position.x;
        z = radius * Mathf.Cos(angle) + PlayerController.singleton.transform.position.z;

        // Rerolls points closer than Distance.x, measured at height 1 against the player position.
        if ((PlayerController.singleton.transform.position - new Vector3(x, 1, z)).sqrMagnitude < Distance.x * Distance.x) return GetPosition();

        float height = 17;

        // Casts from height 17 against layers 0 and 12, including triggers; no hit, or a hit on
        // layer 12 or a Tree, rerolls the point.
        Physics.Raycast(new Vector3(x, height, z), Vector3.down, out RaycastHit hit, height + 1, 1 << 0 | 1 << 12, QueryTriggerInteraction.Collide );
        if (hit.collider == null || hit.collider.gameObject.layer == 12 || hit.collider.CompareTag("Tree")) return GetPosition();

        return new Vector3(x, hit.point.y, z);
	}

	public void Spawn()
	{
		short emptyIndex = getIndex();

		if (emptyIndex == -1) return;

		index = GetEnemy();

        Vector3 position = GetPosition();

        // Keeps the prefab's own height as an offset above the ground hit.
        position.y += PossibleEnemies[index].transform.position.y;

        // -1 means nothing of this kind is pooled, so a fresh prefab is instantiated.
        enemycached = GetNextEnemyIndex(index);

		if (enemycached == -1)
		{
            enemy = Instantiate(PossibleEnemies[index], position, Quaternion.identity);
		}
		else
		{
			if (index == 0)
			{
				enemy = EnemiesCACHEusual[enemycached];
				enemy.transform.position = position;
				EnemiesCACHEusual[enemycached] = null;
				enemy.gameObject.SetActive(true);
			}
			else if (index == 1)
			{
				enemy = EnemiesCACHEinfected[enemycached];
				enemy.transform.position = position;
				EnemiesCACHEinfected[enemycached] = null;
				enemy.gameObject.SetActive(true);
			}
		}
		SetRotation(enemy.transform);

		Enemies[emptyIndex] = enemy.transform;
		enemy.GetComponent<ZombieHealth>().index = emptyIndex;

		// Shadow settings go only on fresh instances; pooled ones keep what they had.
		if(enemycached == -1)
		{
			enemy.GetComponent<ZombieHealth>().FakeShadow.SetActive(!Settings.singleton.realShadows);
			foreach (var item in enemy.GetComponent<ZombieHealth>().SkinComponents)
			{
				item.shadowCastingMode = Settings.singleton.realShadows ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
			}
		}
	}
	private short getIndex()
    {
        for (short i = 0; i < Enemies.Length; i++)
        {
            if (Enemies[i] == null)
            {
                return i;
            }
        }
        return -1;
    }
    public void SetRotation(Transform tr)
    {
		if (PlayerHealth.singleton.GetCondition() > 3)
		{
			tr.LookAt(PlayerController.singleton.transform.position);
			// Zeroing x and z of the quaternion keeps only the turn around the vertical axis.
			tr.rotation = new Quaternion(0f, tr.rotation.y, 0f, tr.rotation.w);
			// Above condition 3 the enemy turns 150 to 209 degrees, roughly away; otherwise it
			// stays within 90 degrees of facing the player.
			tr.Rotate(Vector3.up * Random.Range(150, 210));
		}
		else
		{
			tr.LookAt(PlayerController.singleton.transform.position);
			tr.rotation = new Quaternion(0f, tr.rotation.y, 0f, tr.rotation.w);
			tr.Rotate(Vector3.up * Random.Range(-90, 90));
		}
	}
    /// <summary>
    /// First free pool slot for kind ID, or -1 when that pool is full or ID is neither 0 nor 1.
    /// </summary>
    public short GetNextEnemyEmptyIndex(short ID)
    {
		if (ID == 0)
		{
			for (short i = 0; i < EnemiesCACHEusual.Length; i++)
			{
				if (EnemiesCACHEusual[i] is null)
				{
					return i;
				}
			}
		}
		else if (ID == 1)
		{
			for (short i = 0; i < EnemiesCACHEinfected.Length; i++)
			{
				if (EnemiesCACHEinfected[i] is null)
				{
					return i;
				}
			}
		}
        return -1;
    }
    /// <summary>
    /// Returns the first filled pool slot instead of the first free one.
    /// </summary>
    public short GetNextEnemyIndex(short ID)
    {
		if (ID == 0)
		{
			for (short i = 0; i < EnemiesCACHEusual.Length; i++)
			{
				if (!(EnemiesCACHEusual[i] is null))
				{
					return i;
				}
			}
		}
		else if (ID == 1)
		{
			for (short i = 0; i < EnemiesCACHEinfected.Length; i++)
			{
				if (!(EnemiesCACHEinfected[i] is null))
				{
					return i;
				}
			}
		}
		return -1;
    }
}
