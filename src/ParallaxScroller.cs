/*
 * Moves background layers against camera motion to create parallax, but only after StartScrolling
 * is called. Each physics step, every layer's target is offset opposite to the camera's travel
 * since the last step, scaled by the layer's depth and by scaleX or scaleY, and the layer eases
 * toward it.
 */
using UnityEngine;

public class ParallaxScroller : MonoBehaviour {
    
    public Transform targetCam;
    public Transform[] backgrounds;
    
    public float speed = 2f;
    
    public float scaleX = 1.1f;
    public float scaleY = 0.7f;

    float[] parallaxDepth;
    
    Vector3 previousCamPos;
    
    float parallax;
    float parallaxy;
    float backgroundTargetPosX;
    float backgroundTargetPosY;
    
    bool isActive = false;
        
    // Use this for initialization
    void Start () {
        previousCamPos = targetCam.position;
        
        parallaxDepth = new float[backgrounds.Length];
        
        for (int i = 0; i < backgrounds.Length; i++) {
            // Depth is the negated z, so layers at negative z move opposite the camera and layers
            // at positive z move with it.
            parallaxDepth[i] = backgrounds[i].position.z * -1;
        }
    }
    
    void FixedUpdate () {
    
        if (isActive) {
            for (int i = 0; i < backgrounds.Length; i++) {
                // Example: the camera moves 1 right and a layer sits at z -2; depth is 2, so its
                // target shifts 1 * 2 * 1.1 = 2.2 left.
                parallax = (previousCamPos.x - targetCam.position.x) * (parallaxDepth[i] * scaleX);
                parallaxy = (previousCamPos.y - targetCam.position.y) * (parallaxDepth[i] * scaleY);
                
                backgroundTargetPosX = backgrounds[i].position.x + parallax;
                backgroundTargetPosY = backgrounds[i].position.y + parallaxy;
                
                Vector3 bgTargetPos = new Vector3(backgroundTargetPosX, backgroundTargetPosY, backgrounds[i].position.z);
                // Lerp by speed * Time.deltaTime covers only part of the gap each step, so layers
                // trail their targets smoothly.
                backgrounds[i].position = Vector3.Lerp(backgrounds[i].position, bgTargetPos, speed * Time.deltaTime);
            }
            previousCamPos = targetCam.position;
        }
    }
    
    public void StartScrolling() {
        // Resets the reference point so camera travel before activation causes no jump.
        previousCamPos = targetCam.position;
        isActive = true;
    }
}
