using UnityEngine;

public class GachaPage : MonoBehaviour
{
    public void PrepareForCollection(MetaCategory.Collection collection) { }
    public void RefreshCoinsButtons() { }
    public void CheckFree() { }
    public void Delete() { }
}
