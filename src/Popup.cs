using UnityEngine;

// Base of the popups that PopupPool reuses: closing hides them, it does not destroy them.
public class Popup : Interface
{
    [HideInInspector]
    public bool active;
    /// <summary>
    /// Reset on every reuse and counted down in Update; subclasses that override Update must call
    /// base.Update.
    /// </summary>
    protected float closeCooldown;

    public virtual void OnPopupReuse()
    {
        closeCooldown = UIController.outsideCooldownTime;
    }

    // A new reward (or a forced one) gets the confetti and the gacha fanfare; a repeated one the repeat sound.
    protected void Celebrate(ParticleSystem _confeti, bool _celebrate, bool _avoidSfx)
    {
        // The confetti object is on exactly when celebrating.
        _confeti.gameObject.SetActive(_celebrate);
        if (!_avoidSfx)
        {
            if (_celebrate)
            {
                MelvovexAudio.WEvent("open_gacha");
                MelvovexAudio.WEvent("open_gacha_wee");
                MelvovexAudio.WEvent("open_gacha_new");
            }
            else
            {
                MelvovexAudio.WEvent("open_gacha_repeat");
            }
        }
    }

    public virtual void Update()
    {
        if (closeCooldown > 0)
        {
            closeCooldown -= Time.deltaTime;
        }
    }
}
