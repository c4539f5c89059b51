/*
 * An empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;
using ELRENOR;



public class PopupDebugger : MonoBehaviour
{
 
}
