/*
 * Pairs a percentage input field with the value that SmcGeneratorPanel returns when it is drawn.
 */
using System;
using UnityEngine.UI;

[Serializable]
public class InputInfo
{
    public InputField Input;
    public int Value;
}
