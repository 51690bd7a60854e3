using UnityEngine;

public class MoreGachasNumber : MonoBehaviour
{
    public static MoreGachasNumber instance;
    void Awake() { instance = this; }
}
