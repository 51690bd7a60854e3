/*
 * Expression that keeps the eyes shut with the forced-eye sprites, with blinking off.
 */
using UnityEngine;
using MelvovexExtensions;

class EffortExpression : CatExpression {
	
	//-- Initialize variables --------------------------------------------------
    public override void Setup(Cat _cat) {

        blink = 0;
        closed = true;
		closedEyesReplacement = CatExpressionsCentral.instance.forcedEyes;
    }

}	
