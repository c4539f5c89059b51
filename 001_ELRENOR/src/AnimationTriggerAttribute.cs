/*
 * Inspector property attribute that carries a single string given to its constructor.
 */
using UnityEngine;

public class AnimationTriggerAttribute : PropertyAttribute
{
    public string arrayNameInGameParameters;
    public AnimationTriggerAttribute(string conditionalSourceField)
    {
        this.arrayNameInGameParameters = conditionalSourceField;
    }
}
