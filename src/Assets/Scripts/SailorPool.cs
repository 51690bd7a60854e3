using UnityEngine;

public static class SailorPool
{
    public static void Initialize(Transform parent, GameObject maniquiPrefab) { }
    public static void Update() { }
    public static Cat GetCat(CatMeta meta) { return null; }
    public static Skin GetSkin(SkinMeta meta) { return null; }
    public static Cat GetManiqui() { return null; }
    public static void ReturnCat(Cat cat) { }
    public static void ReturnSkin(Skin skin) { }
    public static void ReturnSailor(Cat cat, Skin skin) { }
}
