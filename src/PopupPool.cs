/*
 * Pools popups by type. Get returns the first inactive instance of T, matching subclasses too, or
 * instantiates the prefab at Resources/Popups/<type name> hidden under this object. ReusePopup
 * opens it. A type whose instance is still open gets a second instance.
 */
using UnityEngine;
using System.Collections.Generic;

// Keeps one instance of each popup (loaded from Resources/Popups/<Type>) and hands it out again when it is closed.
public class PopupPool : MonoBehaviour
{
    public static PopupPool Instance;

    List<Popup> pool = new List<Popup>();

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Preloads these three so their first opening needs no load.
        Get<SocialCatPopup>();
        Get<RatePopup>();
        Get<RelicPopup>();
    }

    T Get<T>() where T : Popup
    {
        foreach (Popup p in pool)
        {
            if (p is T && !p.active)
            {
                return (T)p;
            }
        }
        GameObject go = Instantiate(Resources.Load("Popups/" + typeof(T).Name) as GameObject, transform);
        go.SetActive(false);
        T popup = go.GetComponent<T>();
        pool.Add(popup);
        return popup;
    }

    public T ReusePopup<T>() where T : Popup
    {
        T popup = Get<T>();
        popup.gameObject.SetActive(true);
        popup.active = true;
        // The popup is already active when OnPopupReuse resets its close cooldown and Suscribe
        // puts it on the back stack.
        popup.OnPopupReuse();
        popup.Suscribe();
        UIController.instance.ChangeState(UIState.PopUp);
        return popup;
    }
}
