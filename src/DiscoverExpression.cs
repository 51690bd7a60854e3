/*
 * Expression that shows spinning star sprites over both eyes, with blinking off and the open
 * mouth. Setup must run before Update or Finish, since it creates the stars both of them use.
 */
using System;
using UnityEngine;
using MelvovexExtensions;

class DiscoverExpression : CatExpression {
	
	//-- Private variables -----------------------------------------------------
    SpriteRenderer[] stars;
    
    //-- Initialize variables --------------------------------------------------

	public override void Setup(Cat _cat) {

        // Stars are built once by cloning each eye's renderer object and parenting the clone to
        // that eye so it follows the eye; later Setups reuse them. Each eye gets its own offset.
        if (stars == null) {
            stars = new SpriteRenderer[2];
            stars[0] = UnityEngine.Object.Instantiate<GameObject>(_cat.eyeLRend.gameObject).GetComponent<SpriteRenderer>();
            stars[0].sprite = CatExpressionsCentral.instance.eyeStar;
            stars[0].transform.SetParent(_cat.eyeLRend.transform);
            stars[0].transform.localScale = Vector3.one;
            stars[0].transform.localPosition = new Vector3(0.01f, -0.015f);

            stars[1] = UnityEngine.Object.Instantiate<GameObject>(_cat.eyeRRend.gameObject).GetComponent<SpriteRenderer>();
            stars[1].sprite = CatExpressionsCentral.instance.eyeStar;
            stars[1].transform.SetParent(_cat.eyeRRend.transform);
            stars[1].transform.localScale = Vector3.one;
            stars[1].transform.localPosition = new Vector3(-0.018f, -0.01f);
        }

        // Each Setup turns blinking off and shows again the stars that Finish hid.
        blink = 0;
        stars[0].enabled = true;
		stars[1].enabled = true;

        mouthReplacement = CatExpressionsCentral.instance.openMouth;
    }
    
    //-- Update stuff ----------------------------------------------------------

	public override void Update(Cat _cat) {

        // Spins each star clockwise at 80 degrees per second; at 60 fps that is about 1.33 degrees
        // a frame.
        stars[0].transform.localRotation *= Quaternion.Euler(0f, 0f, -80f * Time.deltaTime);
        stars[1].transform.localRotation *= Quaternion.Euler(0f, 0f, -80f * Time.deltaTime);

        // Layer and order are copied every frame, with order plus one, so each star draws just
        // above its eye even when the eye's sorting changes.
        stars[0].sortingLayerID = _cat.eyeLRend.sortingLayerID;
        stars[1].sortingLayerID = _cat.eyeRRend.sortingLayerID;

        stars[0].sortingOrder = _cat.eyeLRend.sortingOrder + 1;
        stars[1].sortingOrder = _cat.eyeRRend.sortingOrder + 1;
    }

	public override void Finish(Cat _cat) {

		// Stars are hidden, not destroyed, so the next Setup can show them again.
		stars[0].enabled = false;
		stars[1].enabled = false;
    }
}
