/*
 * Drives a pooled boss that stays invisible until PlayerFound fades it in and starts the teleport
 * timer checked in Update. Each time the interval elapses, TeleportAndAttack picks a teleport
 * point other than the previous one and runs DoTeleport. That coroutine fades the boss out, moves
 * it, turns it toward the player, fades it back in, fires the attack animation and spawns a skull
 * from the Enemies pool. Spawned skulls are tracked in spawnedSkulls so that IsKilled and
 * OnDespawned can return them to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using UnityEngine;

public class BossSyntaxMotor : MonoBehaviour,IEnemyMotor
{
    public Transform[] teleportPoints;

    public Transform skullEnemySpawn;
    public Transform skullSpawnPoint;

    [HideInInspector]
    public List<Transform> spawnedSkulls;

    private bool facingLeft = true;

    private Renderer rend;

    [Range(2f,5f)]
    private float teleportInterval = 0.5F;
    private float timeSinceLastTeleport;
    /// <summary>
    /// Starts at 0 and is kept across pool reuses, so the first teleport of a fresh instance never
    /// picks point 0.
    /// </summary>
    private int lastTeleportIndex;
    bool isReadyToAttack = false;

    Animator anim;

    BoxCollider2D bossCollider;

    GameObject player;

    List<int> teleportChoiceIndexes = new List<int>();
    // Use this for initialization
    void Start ()
	{
		rend = this.GetComponent<Renderer> ();
        anim = this.GetComponent<Animator>();
        bossCollider = this.GetComponent<BoxCollider2D>();
        player = FindObjectOfType<PlayerManager>().gameObject;
        // With both bounds equal to 2, the integer overload returns 2.
        teleportInterval = Random.Range(2, 2);

        // Done once here instead of on the teleport method as it is a static value the boss needs to choose from.
        for (int i = 0; i < teleportPoints.Length; i++) {
			teleportChoiceIndexes.Add (i);
		}

        // The boss starts fully transparent and only becomes visible through the fade-in started
        // by PlayerFound.
        rend.material.color = Color.clear;
    }
	
	// Update is called once per frame
	void Update ()
	{
        if (isReadyToAttack)
        {
            timeSinceLastTeleport += Time.deltaTime;
            if (timeSinceLastTeleport >= teleportInterval)
            {
                TeleportAndAttack();
                // The integer overload excludes its maximum, so each later interval is 4 seconds.
                // The timer restarts as the coroutine starts, so the 1.6 seconds of fading count
                // toward the next interval.
                teleportInterval = Random.Range(4, 5);
                timeSinceLastTeleport = 0;
            }
        }
    }

    /// <summary>
    /// PoolManager calls this on every spawn, the first one before Start. It resets the boss to
    /// hidden and waiting.
    /// </summary>
    private void OnSpawned()
    {
        Debug.Log("BossSyntaxMotor: OnSpawned()");
        isReadyToAttack = false;
        spawnedSkulls = new List<Transform>();
        teleportInterval = Random.Range(2, 2);
        rend = this.GetComponent<Renderer> ();
        rend.material.color = Color.clear;
    }

    private void OnDespawned()
    {
        if(spawnedSkulls != null && spawnedSkulls.Count > 0)
        {
            foreach (var skull in spawnedSkulls)
            {
                PoolManager.Pools["Enemies"].Despawn(skull);
            }
            spawnedSkulls.Clear();
        }
    }

    private void TurnToFaceRight()
    {
        facingLeft = false;
        Vector3 temp = this.transform.localScale;
        // A negative x scale mirrors the sprite, and the default x = 1 is the boss's left-facing
        // pose.
        temp.x = -1f;
        this.transform.localScale = temp;
	}

	private void TurnToFaceLeft()
	{
        facingLeft = true;
        Vector3 temp = this.transform.localScale;
        temp.x = 1f;
        this.transform.localScale = temp;
    }

	public void TeleportAndAttack()
	{
        // Excluding the previous point means the boss never reappears where it just was. With
        // fewer than two points the filtered list is empty, and the indexing below throws.
        var filter = from x in teleportChoiceIndexes
                     where x != lastTeleportIndex
                     select x;
        List<int> filteredIndexes = filter.ToList();

        int randomPointIndex = filteredIndexes[Random.Range(0, filteredIndexes.Count)];
        lastTeleportIndex = randomPointIndex;
        StartCoroutine (DoTeleport (randomPointIndex));
	}

    private void SpawnSkull()
    {
        Transform skull = PoolManager.Pools["Enemies"].Spawn(skullEnemySpawn, skullSpawnPoint.position, this.transform.rotation);

        // The pool can hand back a Transform that is already listed, so this check keeps each
        // skull in the list only once.
        if (!spawnedSkulls.Contains(skull))
            spawnedSkulls.Add(skull);
    }

    public void IsKilled()
    {
        foreach (var skull in spawnedSkulls)
        {
            PoolManager.Pools["Enemies"].Despawn(skull);
        }
        spawnedSkulls.Clear();

        // When the boss dies, the boss-fight flag is cleared on every death watcher in the scene.
        var deathWatchers = FindObjectsOfType<ActionPlayerDeathWatch>();
        foreach (var deathWatcher in deathWatchers)
        {
            deathWatcher.isInBossFight = false;
        }
    }

	IEnumerator DoTeleport(int randomPointIndex)
	{
		yield return StartCoroutine (FadeOut ());
		transform.position = teleportPoints [randomPointIndex].position;
		// The boss is turned after it moves, so it faces the player from its new position.
		if (player.transform.position.x > this.gameObject.transform.position.x)
		{
			if (facingLeft == true)
			{
				TurnToFaceRight();
			}
		}
		else
		{
			if (facingLeft == false)
			{
				TurnToFaceLeft();
			}
		}
		yield return StartCoroutine (FadeIn ());
		anim.SetTrigger ("attack");

        // The skull appears only after the fade-in, at skullSpawnPoint's position with the boss's
        // rotation.
        SpawnSkull ();
	}

	IEnumerator FadeOut()
	{
		float elapsedTime = 0.0f;
		float time = 0.8f;
		while (elapsedTime < time)
		{
			// The collider turns off halfway (0.4 s) through fading out and back on halfway
			// through fading in. Color.clear is fully transparent black.
			if (elapsedTime >= time/2)
			{
				bossCollider.enabled = false;
			}
			rend.material.color = Color.Lerp(Color.white , Color.clear, (elapsedTime / time));
			elapsedTime += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		rend.material.color = Color.clear;
    }

	IEnumerator FadeIn()
	{
		float elapsedTime = 0.0f;
		float time = 0.8f;
		while (elapsedTime < time)
        {
			if (elapsedTime >= time/2)
			{
				bossCollider.enabled = true;
			}
			rend.material.color = Color.Lerp(Color.clear , Color.white, (elapsedTime / time));
			elapsedTime += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		rend.material.color = Color.white;
    }


    /// <summary>
    /// Attacks are enabled at once, so the first teleport begins 2 seconds after this call while
    /// the 0.8-second fade-in runs alongside.
    /// </summary>
    public void PlayerFound()
    {
        StartCoroutine(FadeIn());
		isReadyToAttack = true;
    }

    public bool BlockCheck()
    {
        // This boss never blocks.
        return false;
    }
}
