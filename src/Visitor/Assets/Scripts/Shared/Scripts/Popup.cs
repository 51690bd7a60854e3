using UnityEngine;

// Base of the popups that PopupPool reuses: closing hides them, it does not destroy them.
public class Popup : Interface
{
    [HideInInspector]
    public bool active;
    protected float closeCooldown;

    public virtual void OnPopupReuse()
    {
        closeCooldown = UIController.outsideCooldownTime;
    }

    public virtual void Update()
    {
        if (closeCooldown > 0)
        {
            closeCooldown -= Time.deltaTime;
        }
    }
}
