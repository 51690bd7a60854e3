using UnityEngine;

//The editor's trash. While a boat cat is dragged the editor panel slides away, so the trash moves out of it and stays in place; then it goes back into the panel.
public class Trash : MonoBehaviour
{
    Transform uiParent;
    Vector3 uiPosition;

    void Awake()
    {
        uiParent = transform.parent;
        uiPosition = transform.localPosition;
    }

    public void MoveOutUI()
    {
        transform.SetParent(EditorController.instance.transform, true);
    }

    public void MoveInUI()
    {
        transform.SetParent(uiParent, false);
        transform.localPosition = uiPosition;
    }

    public void DeleteCatFromSlot(int slot)
    {
        GameControl.instance.DeleteCatFromSlot(slot);
        //The cat and its skin can be seated again: the editor pages show it.
        EditorController.instance.editPager.usedPageFillerEdit.UpdatePage();
        EditorController.instance.editPager.unusedPageFillerEdit.UpdatePage();
    }
}
