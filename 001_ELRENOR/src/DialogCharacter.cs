/*
 * Serializable data pairing a Customer with integer appear and exit delays.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


[Serializable]
public class DialogCharacter
{
    public Customer Behaviour;
    public int AppearDelay;
    public int ExitDelay;
}
