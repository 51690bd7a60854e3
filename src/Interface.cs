using UnityEngine;

// Base of every screen that Android back can close: each override adds itself to the stack in Suscribe
// and calls base.Back() last, which takes the top entry off the stack.
public class Interface : MonoBehaviour
{
    public virtual void Suscribe()
    {
    }

    public virtual void Back()
    {
        // The bottom entry is never removed, so the stack always keeps at least one screen.
        if (BackStackAndroid.stack.Count > 1)
        {
            BackStackAndroid.stack.RemoveAt(BackStackAndroid.stack.Count - 1);
        }
    }
}
