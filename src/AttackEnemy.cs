/*
 * Deals contact damage through a 2D trigger collider. On entry it hits either the player, through
 * the scene's PlayerManager, or enemies and breakables, through their own components, depending on
 * which side Enemy selects. While the other collider stays inside, damage repeats after every 0.8
 * seconds of accumulated time, and leaving the trigger resets that timer. Ghost-tagged colliders
 * are hit on entry only when Type is Magic.
 */
using UnityEngine;

public class AttackEnemy : MonoBehaviour
{
    /// <summary>
    /// Selects which tags this trigger damages: Player hits only the player, Enemy hits the Enemy,
    /// Breakable and Ghost tags, and Both hits all of them.
    /// </summary>
    public enum whatIsEnemy { Player = 0, Enemy = 1, Both = 2 };

    public int Damage = 1;
    public BaseWeaponController.DamageType Type;
    public whatIsEnemy Enemy;

    /// <summary>
    /// Looked up once in Awake. Player hits go through this one instance rather than through the
    /// entering collider's components, so a PlayerManager must exist in the scene before any
    /// Player-tagged entry.
    /// </summary>
    PlayerManager player;
    private Transform myTransform;
    private bool inTrigger = false;
    /// <summary>
    /// One timer is shared by every collider in the trigger, so a hit on any target resets it.
    /// </summary>
    private float timeSinceLastDamage = 0;

    private void Awake()
    {
        myTransform = this.gameObject.transform;
        player = FindObjectOfType<PlayerManager>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        switch (Enemy)
        {
            case whatIsEnemy.Player:
                if (other.tag == "Player")
                {
                    // The damage call also receives this trigger's x position.
                    player.takeDamage(Damage, myTransform.position.x);
                    // Restarting the timer at zero makes the first repeat from OnTriggerStay2D
                    // come 0.8 seconds after this entry hit.
                    timeSinceLastDamage = 0;
                    inTrigger = true;
                }
                break;
            case whatIsEnemy.Enemy:
                if (other.tag == "Enemy")
                {
                    other.GetComponent<EnemyManager>().giveDamage(Damage, Type);
                    timeSinceLastDamage = 0;
                    inTrigger = true;
                }
                if (other.tag == "Breakable")
                {
                    other.GetComponent<BreakableManager>().giveDamage(Damage, Type);
                    timeSinceLastDamage = 0;
                    inTrigger = true;
                }
                if (other.tag == "Ghost" && Type == BaseWeaponController.DamageType.Magic)
                {
                    other.GetComponent<EnemyManager>().giveDamage(Damage, Type);
                    timeSinceLastDamage = 0;
                    inTrigger = true;
                }
                break;
            case whatIsEnemy.Both:
                if (other.tag == "Player")
                {
                    player.takeDamage(Damage, myTransform.position.x);
                    timeSinceLastDamage = 0;
                    inTrigger = true;
                }
                if (other.tag == "Enemy")
                {
                    other.GetComponent<EnemyManager>().giveDamage(Damage, Type);
                    timeSinceLastDamage = 0;
                    inTrigger = true;
                }
                if (other.tag == "Breakable")
                {
                    other.GetComponent<BreakableManager>().giveDamage(Damage, Type);
                    timeSinceLastDamage = 0;
                    inTrigger = true;
                }
                if (other.tag == "Ghost" && Type == BaseWeaponController.DamageType.Magic)
                {
                    other.GetComponent<EnemyManager>().giveDamage(Damage, Type);
                    timeSinceLastDamage = 0;
                    inTrigger = true;
                }
                break;
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        // Inside physics callbacks Time.deltaTime returns the fixed step. With one collider inside
        // and a 0.02 s step, a repeat comes every 40 steps, and every overlapping collider adds to
        // the same shared timer.
        timeSinceLastDamage += Time.deltaTime;
        if (timeSinceLastDamage >= 0.8f)
        {
            switch (Enemy)
            {
                case whatIsEnemy.Player:
                    if (other.tag == "Player")
                    {
                        player.takeDamage(Damage, myTransform.position.x);
                        timeSinceLastDamage = 0;
                    }
                    break;
                case whatIsEnemy.Enemy:
                    if (other.tag == "Enemy")
                    {
                        other.GetComponent<EnemyManager>().giveDamage(Damage, Type);
                        timeSinceLastDamage = 0;
                    }
                    if (other.tag == "Breakable")
                    {
                        other.GetComponent<BreakableManager>().giveDamage(Damage, Type);
                        timeSinceLastDamage = 0;
                    }
                    break;
                case whatIsEnemy.Both:
                    if (other.tag == "Player")
                    {
                        player.takeDamage(Damage, myTransform.position.x);
                        timeSinceLastDamage = 0;
                    }
                    if (other.tag == "Enemy")
                    {
                        other.GetComponent<EnemyManager>().giveDamage(Damage, Type);
                        timeSinceLastDamage = 0;
                    }
                    if (other.tag == "Breakable")
                    {
                        other.GetComponent<BreakableManager>().giveDamage(Damage, Type);
                        timeSinceLastDamage = 0;
                    }
                    break;
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        // Only Player, Enemy and Breakable exits reset the state, and any one of them leaving
        // clears the shared timer even while another target is still inside.
        if (other.tag == "Player")
        {
            inTrigger = false;
            timeSinceLastDamage = 0;
        }
        if (other.tag == "Enemy")
        {
            inTrigger = false;
            timeSinceLastDamage = 0;
        }
        if (other.tag == "Breakable")
        {
            inTrigger = false;
            timeSinceLastDamage = 0;
        }
    }
}
