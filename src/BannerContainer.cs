/*
 * Declares a component whose Start and Update hooks contain no code.
 */
using UnityEngine;
using UnityEngine.UI;

public class BannerContainer : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
