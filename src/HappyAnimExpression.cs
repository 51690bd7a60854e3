/*
 * Expression with eyes shut whose mouth switches between the open sprite and none (null) at random
 * intervals of 1.5 to 3 seconds.
 */
using System;
using UnityEngine;
using MelvovexExtensions;

class HappyAnimExpression : CatExpression {
	
	//-- Private variables -----------------------------------------------------
	
	float mouthTime;
	bool mouthMode;

	//-- Initialize reliable variables -----------------------------------------

	public override void Setup(Cat _cat) {

        closed = true;
		// The mode starts at random. The Update call then runs the timer once, and the line after
		// it sets the open mouth either way.
		mouthMode = UnityEngine.Random.value < 0.5f;
		Update(_cat);

        mouthReplacement = CatExpressionsCentral.instance.openMouth;
    }
    
    //-- Update stuff ----------------------------------------------------------

	public override void Update(Cat _cat) {
		
		// When the countdown runs out, flip the mode, set the mouth to null or open, and draw a
		// new wait; for example 2.2 s at 60 fps is about 132 frames.
		mouthTime -= Time.deltaTime;
		if(mouthTime <= 0.0f) {
			mouthMode = !mouthMode;
			mouthReplacement = mouthMode ? null : CatExpressionsCentral.instance.openMouth;
			mouthTime = UnityEngine.Random.Range(1.5f, 3f);
		}
    }
}
