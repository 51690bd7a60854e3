/*
 * Fast-forwards a particle system ten seconds on Awake, then plays it, so confetti appears already
 * spread.
 */
using UnityEngine;

public class ConfetiSimulator : MonoBehaviour {

    public ParticleSystem confeti;

    void Awake() {
        if (confeti == null) {
            confeti = gameObject.GetComponent<ParticleSystem>();
        }
        confeti.Simulate(10f);
        confeti.Play();
    }
}
