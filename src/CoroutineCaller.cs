using UnityEngine;

// An object to run a coroutine on from static code.
public class CoroutineCaller : MonoBehaviour {

    /// <summary>
    /// Makes a new GameObject on every call; nothing here destroys it.
    /// </summary>
    public static CoroutineCaller Create() {
        return new GameObject("CoroutineCaller").AddComponent<CoroutineCaller>();
    }
}
