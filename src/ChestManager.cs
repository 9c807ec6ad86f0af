/*
 * A chest that opens once: it swaps to its opened sprite, spawns an optional effect from the
 * "Particles" pool, plays a sound, and spawns each loot prefab from the "Items" pool at its
 * position. If saveCheck is set, Start shows the chest as already opened, with no effect or loot.
 */
using UnityEngine;
using PathologicalGames;

public class ChestManager : MonoBehaviour
{

    private AudioManager audioManager;
    private SpriteRenderer rend;
    private Sprite chestClosed;
    public Sprite chestOpened;

    public int openSound;
    public GameObject openEffect;
    public GameObject[] loot;
    public bool isOpened = false;
    public bool saveCheck = false;

    void Start()
    {
        audioManager = FindObjectOfType<AudioManager>();
        rend = GetComponent<SpriteRenderer>();
        // The sprite set in the scene is kept as the closed look, so ResetChest only works after
        // Start has run.
        chestClosed = rend.sprite;
        checkChest();
    }

    public void ResetChest()
    {
        isOpened = false;
        rend.sprite = chestClosed;
    }

    public void openChest()
    {
        // isOpened stops a second call from giving the loot again; only ResetChest clears it.
        if (!isOpened)
        {
            isOpened = true;
            if (openEffect)
            {
                PoolManager.Pools["Particles"].Spawn(openEffect, transform.position, transform.rotation);
            }
            audioManager.PlayEnemyDeath(openSound);
            
            rend.sprite = chestOpened;

            if (loot.Length > 0)
            {
                for (int i = 0; i < loot.Length; i++)
                {
                    PoolManager.Pools["Items"].Spawn(loot[i], transform.position, transform.rotation);
                }
            }
        }

    }

    void checkChest()
    {
        if (saveCheck)
        {
            isOpened = true;
            rend.sprite = chestOpened;
        }
    }
}
