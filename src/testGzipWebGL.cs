/*
 * Logs one fixed message to the Unity console when the object starts.
 */
using UnityEngine;

public class testGzipWebGL: MonoBehaviour
{
    void Start()
    {
        Debug.Log("Only for WebGL");
    }
}
