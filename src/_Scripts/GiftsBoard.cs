/*
 * Unity component whose Start and Update methods are both empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftsBoard : MonoBehaviour
{


    void Start()
    {

    }


    void Update()
    {

    }

}
