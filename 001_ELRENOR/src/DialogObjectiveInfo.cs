/*
 * Level settings for a dialog objective: balancing, seating, facial expression and the characters
 * involved, whose count is the step count.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogObjectiveInfo : BaseObjectiveSettings
{
    public LevelBalancing Balance;
    public bool Seated;
    public FacialExpression FacialExpression;
    public List<DialogCharacter> DialogCharacters;

    public override int GetObjectiveSteps()
    {
        return DialogCharacters.Count;
    }
}
