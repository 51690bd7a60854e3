/*
 * Expression that keeps the eyes shut with the forced-eye sprites and shows the open mouth, with
 * blinking off.
 */
using UnityEngine;
using MelvovexExtensions;

class Effort2Expression : CatExpression {
	
	//-- Initialize variables --------------------------------------------------
    public override void Setup(Cat _cat) {

        blink = 0;
		closed = true;
		closedEyesReplacement = CatExpressionsCentral.instance.forcedEyes;
		mouthReplacement = CatExpressionsCentral.instance.openMouth;
    }
}
