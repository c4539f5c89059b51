/*
 * Each time the object is enabled, sets the canvas's world camera to the "UICamera" child of the
 * main camera. It uses this object's own Canvas when none is assigned.
 */
using UnityEngine;

public class CameraSetter : MonoBehaviour
{
    [SerializeField] private Canvas canvas;
    void OnEnable()
    {
        if (canvas == null)
        {
            canvas = GetComponent<Canvas>();
        }
        canvas.worldCamera = Camera.main.transform.Find("UICamera").GetComponent<Camera>();
    }
}
