/*
 * Pickup item that pops upward with a random sideways push, bounces once more on its first
 * collision, then stops dead on later ones. When the player touches it, itemValue is added to
 * gems, health or mana according to itemType, each clamped to its range, and the GUI is refreshed.
 * It then spawns its effect from the Particles pool, plays its pickup sound and returns itself to
 * the Items pool, which is why OnSpawned reruns the launch.
 */
using UnityEngine;

public class ItemController : MonoBehaviour {

    PlayerManager player {
        get { return PlayerManager.Instance; }
    }

    Rigidbody2D body;
    GameObject parentName;
    
    public int itemValue = 1;
    
    float sideForce;
    bool hasBounced = false;
    
    public int pickupSound;
    public GameObject effect;
    
    public ItemType itemType = ItemType.Gem;

    // Use this for initialization
    void Start() {
        body = GetComponent<Rigidbody2D>();
        
        // The same sideForce is reused for the bounce, so the item keeps drifting to one side.
        sideForce = Random.Range(-40f, 40f);
        body.AddForce(new Vector2(sideForce, 600));
        
    }
    
    void OnSpawned() {
        // A reused item pops and bounces again; a first spawn pops in Start, which runs after this.
        if (body) {
            hasBounced = false;
            Start();
        }
    }
    
    void OnCollisionEnter2D(Collision2D other) {
        if (!hasBounced) {
            body.AddForce(new Vector2(sideForce, 500));
            hasBounced = true;
        } else {
            // After the single bounce, every further contact zeroes the velocity so the item
            // settles.
            body.velocity = new Vector2(0, 0);
        }
        
    }
    
    void OnTriggerEnter2D(Collider2D other) {
        if (other.tag == "Player") {
            switch (itemType) {
                case ItemType.Gem:
                    // Example: with 9995 gems and itemValue 10, the sum 10005 is clamped to 9999.
                    GameDataManager.GemsCollected = Mathf.Clamp(GameDataManager.GemsCollected + itemValue, 0, 9999);
                    GUIManager.Instance.UpdateGems(GameDataManager.GemsCollected);
                    break;
                case ItemType.HealthPotion:
                    // Health cannot exceed maxHealth; a negative itemValue lowers it but never
                    // below zero.
                    player.currentHealth = Mathf.Clamp(player.currentHealth + itemValue, 0, player.maxHealth);
                    GUIManager.Instance.UpdateHealth(player.currentHealth, player.maxHealth);
                    break;
                case ItemType.ManaPotion:
                    player.currentMana = Mathf.Clamp(player.currentMana + itemValue, 0, player.maxMana);
                    GUIManager.Instance.UpdateMana(player.currentMana, player.maxMana);
                    break;
                case ItemType.Weapon:
                    // A weapon changes no stat here but still plays the effect and sound and
                    // despawns.
                    break;
            }
            PathologicalGames.PoolManager.Pools["Particles"].Spawn(effect, transform.position, transform.rotation);
            AudioManager.Instance.PlayGemCollected(pickupSound);
            PathologicalGames.PoolManager.Pools["Items"].Despawn(this.transform);
        }
    }
}
