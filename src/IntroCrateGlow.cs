using UnityEngine;

public class IntroCrateGlow : MonoBehaviour {
    
    public float glowSpeed = 1.0f;

    float glowValue;
    
    SpriteRenderer rend;
    
    // Use this for initialization
    void Start() {
        rend = GetComponent<SpriteRenderer>();
        
    }
    
    // Update is called once per frame
    void LateUpdate() {
        // Alpha runs from 0 up to 1 and back. With glowSpeed 1, one full cycle takes 2 seconds.
        glowValue = Mathf.PingPong(Time.time * glowSpeed, 1.0f);
        
        // Only alpha changes. The sprite's colour is kept.
        Color color = rend.color;
        color.a = glowValue;
        rend.color = color;
    }
}
