using UnityEngine;

public class Trash : MonoBehaviour
{
    public void MoveOutUI() { }
    public void MoveInUI() { }
    public void DeleteCatFromSlot(int slot) { }
}
