using UnityEngine;

public class ParallaxFX : MonoBehaviour {
    public static float globalSpeed = 1.0f;
}
