/*
 * Holds the shared materials, eye and mouth sprites, star sprite and particle system that the
 * expression classes read through the static instance. Awake stores the latest component, so one
 * must exist and have woken before any expression's Setup runs.
 */
using UnityEngine;

public class CatExpressionsCentral : MonoBehaviour {

    // Materials
    public Material tailMaterial;
    public Material tailMaterialMasked;
    
    public Sprite[] eyesClosed;
    public Sprite[] dizzyEyes;
    public Sprite[] straightClosedEyes;
    public Sprite[] loveEyes;
    public Sprite[] shyEyes;
    public Sprite[] forcedEyes;

    public Sprite openMouth;
    public Sprite seriousMouth;
    public Sprite forcedMouth;

    public Sprite eyeStar;
    public ParticleSystem exclam;

    public static CatExpressionsCentral instance;
	
	//-- Initialize reliable variables -----------------------------------------
    
    void Awake() { instance = this; }
}
