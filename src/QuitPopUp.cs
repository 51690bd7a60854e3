/*
 * Quit confirmation popup. Suscribe puts it on the Android back stack. Back resets that stack,
 * closes the menu, restarts the coin pool and hides the popup. QuitGame plays a button sound and
 * exits the application.
 */
using UnityEngine;

public class QuitPopUp : Popup 
{
    public static QuitPopUp Instance;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Se cierra la app con este boton
    /// </summary>
    public void QuitGame()
    {
        MelvovexAudio.WEvent("button", 0, 1, 1);
        Application.Quit();

    }

    public override void Suscribe()
    {
        BackStackAndroid.stack.Add(this);
        base.Suscribe();
    }

    public override void Back()
    {
        MelvovexAudio.WEvent("button", 0, 1, 1);
        
        BackStackAndroid.Instance.ClearStack();
        BackStackAndroid.Instance.PushOpenQuitPopUp();
        UIController.instance.ClosedMenu();


        CoinPool.instance.RestartPool();
        gameObject.SetActive(false);
        active = false;
        base.Back();
    }

    public void CloseQuitPopup()
    {
        Back();
    }

    public void CloseOutside()
    {
        // Outside taps close the popup only once the inherited cooldown is zero or below.
        if(closeCooldown <= 0)
            Back();
    }
}
