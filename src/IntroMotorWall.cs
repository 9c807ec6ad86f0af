/*
 * Enemy motor for a static intro wall: it ignores the player and death, and blocks only while
 * IsBlocking is set.
 */
using UnityEngine;

public class IntroMotorWall : MonoBehaviour, IEnemyMotor {

    public bool IsBlocking = false;
    
    public void PlayerFound() {
        // Do Nothing
    }
    
    public bool BlockCheck() {
        return IsBlocking;
    }
    
    public void IsKilled() {
        // Do Nothing
    }
}
