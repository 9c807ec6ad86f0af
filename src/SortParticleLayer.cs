using UnityEngine;

public class SortParticleLayer : MonoBehaviour {
    ParticleSystem particles;
    
    // Use this for initialization
    void Start () {
        particles = GetComponent<ParticleSystem>();
        // Draws the particles in the "Pickup" sorting layer.
        particles.GetComponent<Renderer>().sortingLayerName = "Pickup";
    }
    
    // Update is called once per frame
    void Update () {
    	
    }
}
