using UnityEngine;

// The credits screen, opened from the options: closing it shows the options and the zone again.
public class CreditsBoard : Interface {

    public GameObject optionsCanvas;

    void Start() {
        Suscribe();
    }

    public override void Suscribe() {
        BackStackAndroid.stack.Add(this);
        base.Suscribe();
    }

    public override void Back() {
        MelvovexAudio.WEvent("button");
        optionsCanvas.SetActive(true);
        GameControl.instance.currentZone.gameObject.SetActive(true);
        if (GameControl.instance.IsUpgrading()) {
            GameControl.instance.craftSmoke.Appear();
        }
        base.Back();
        Destroy(gameObject);
    }

    public void CloseButton() {
        Back();
    }
}
