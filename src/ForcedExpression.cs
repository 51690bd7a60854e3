/*
 * Expression that keeps the eyes shut with the forced-eye sprites and uses the forced mouth, with
 * blinking off.
 */
using UnityEngine;
using MelvovexExtensions;

class ForcedExpression : CatExpression {
	
	//-- Initialize variables --------------------------------------------------
    public override void Setup(Cat _cat) {

        blink = 0;
        closed = true;
		closedEyesReplacement = CatExpressionsCentral.instance.forcedEyes;

		mouthReplacement = CatExpressionsCentral.instance.forcedMouth;
    }

}	
