using System.Collections.Generic;
using UnityEngine;

//Pool of the sailors: the cats, their skins and the maniquis that show a skin alone. Shared by the boat, the editor, the closet, the gacha and the popups.
//A returned sailor is parked under the pool at once and switched off in Update, so one returned and taken again in the same frame stays on.
public static class SailorPool
{
    static Transform parent;
    static GameObject maniquiPrefab;
    static Dictionary<CatMeta, List<Cat>> cats = new Dictionary<CatMeta, List<Cat>>();
    static Dictionary<SkinMeta, List<Skin>> skins = new Dictionary<SkinMeta, List<Skin>>();
    static List<Cat> maniquis = new List<Cat>();
    static List<Component> parked = new List<Component>();

    public static void Initialize(Transform _parent, GameObject _maniquiPrefab)
    {
        parent = _parent;
        maniquiPrefab = _maniquiPrefab;
        cats.Clear();
        skins.Clear();
        maniquis.Clear();
        parked.Clear();
    }

    public static void Update()
    {
        foreach (Component c in parked)
        {
            c.gameObject.SetActive(false);
        }
        parked.Clear();
    }

    public static Cat GetCat(CatMeta meta)
    {
        Cat cat = Take(Free(cats, meta));
        return cat != null ? cat : GameControl.instance.InstantiateCat(meta);
    }

    public static Skin GetSkin(SkinMeta meta)
    {
        Skin skin = Take(Free(skins, meta));
        return skin != null ? skin : GameControl.instance.InstantiateSkin(meta);
    }

    public static Cat GetManiqui()
    {
        Cat cat = Take(maniquis);
        if (cat == null)
        {
            cat = Object.Instantiate(maniquiPrefab).GetComponent<Cat>();
            cat.isManiqui = true;
        }
        return cat;
    }

    public static void ReturnCat(Cat cat)
    {
        if (cat == null) return;
        //A skin still worn goes back with the cat; a folded one (kept by the slot for its next cat) is only let go.
        if (cat.skin != null && cat.skin.transform.parent == cat.transform)
        {
            ReturnSkin(cat.skin);
        }
        cat.skin = null;
        //Undo what SetLocked, GreyScale, the drag copies and the expressions leave behind.
        cat.TintColor(Color.white);
        cat.GreyScale(false);
        cat.freezeAnims = false;
        cat.enabled = true;
        cat.StartExpression(Cat.CatExpressions.Normal, -1f);
        Park(cat, cat.isManiqui ? maniquis : Free(cats, cat.meta));
    }

    public static void ReturnSkin(Skin skin)
    {
        if (skin == null) return;
        skin.Fold();
        skin.TintColor(Color.white);
        Park(skin, Free(skins, skin.meta));
    }

    public static void ReturnSailor(Cat cat, Skin skin)
    {
        ReturnSkin(skin);
        ReturnCat(cat);
    }

    static List<T> Free<M, T>(Dictionary<M, List<T>> pool, M meta)
    {
        List<T> list;
        if (!pool.TryGetValue(meta, out list))
        {
            list = new List<T>();
            pool[meta] = list;
        }
        return list;
    }

    static T Take<T>(List<T> free) where T : Component
    {
        if (free.Count == 0) return null;
        T t = free[free.Count - 1];
        free.RemoveAt(free.Count - 1);
        parked.Remove(t);
        t.gameObject.SetActive(true);
        return t;
    }

    static void Park<T>(T t, List<T> free) where T : Component
    {
        if (free.Contains(t)) return;
        t.transform.SetParent(parent);
        t.transform.localPosition = Vector3.one * 20f;
        t.transform.localScale = Vector3.one;
        free.Add(t);
        parked.Add(t);
    }
}
