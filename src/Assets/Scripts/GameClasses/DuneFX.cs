using UnityEngine;

// The desert zone's dunes; the zone only holds the reference.
public class DuneFX : MonoBehaviour {
}
