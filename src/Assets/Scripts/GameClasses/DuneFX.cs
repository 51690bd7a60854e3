using UnityEngine;

public class DuneFX : MonoBehaviour {
}
