/*
 * Plain holder for a pooled speech bubble's parts; currentText caches the last seconds shown, with
 * -1 meaning none yet.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bubble : MonoBehaviour
{
    public Canvas canvas;
    public Text text;
    public Image bubble;
    public bool active;
    public GameObject pool;
    public CanvasGroup notification;
    public bool notificationActive;
    public long currentText = -1;
}
