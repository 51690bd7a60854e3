/*
 * Expression that shuts the eyes with the shy-eye sprites and uses the serious mouth, with
 * blinking off.
 */
using UnityEngine;
using MelvovexExtensions;

class StrandedExpression : CatExpression {
	
	//-- Initialize variables --------------------------------------------------
    public override void Setup(Cat _cat) {

        blink = 0;
        closed = true;
        closedEyesReplacement = CatExpressionsCentral.instance.shyEyes;
		mouthReplacement = CatExpressionsCentral.instance.seriousMouth;
    }
}
