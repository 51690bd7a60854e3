/*
 * Fades a full-screen canvas group in, calls a callback once fully covered, then waits for
 * finished and Director.initialized before fading out; at zero it starts the game if the UI is
 * still in PreGame. speed is alpha per second, so 2 takes half a second each way.
 */
using UnityEngine;
using System;

// Covers the screen while scene main loads, then opens and starts the game.
public class Curtain : MonoBehaviour {

    public static Curtain instance;
    public static bool finished;

    public CanvasGroup canvasGroup;
    public float speed = 2f;

    Action onCovered;
    bool closing;
    bool covered;

    void Awake() {
        instance = this;
        finished = false;
        canvasGroup.alpha = 0;
    }

    public void Launch(Action _onCovered) {
        onCovered = _onCovered;
        closing = true;
    }

    void Update() {
        if (closing) {
            // Clamped, so alpha lands exactly on 1 and the callback runs on that frame only.
            canvasGroup.alpha = Mathf.Clamp01(canvasGroup.alpha + Time.deltaTime * speed);
            if (canvasGroup.alpha >= 1) {
                closing = false;
                covered = true;
                onCovered();
            }
        } else if (covered && finished && Director.initialized) {
            canvasGroup.alpha = Mathf.Clamp01(canvasGroup.alpha - Time.deltaTime * speed);
            if (canvasGroup.alpha <= 0) {
                covered = false;
                if (UIController.uiState == UIState.PreGame) {
                    Director.instance.StartGame();
                }
            }
        }
    }
}
