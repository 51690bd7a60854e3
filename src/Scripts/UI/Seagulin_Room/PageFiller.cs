using UnityEngine;

public class PageFiller : MonoBehaviour
{
    public virtual void UpdatePage() { }
}
