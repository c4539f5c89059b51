using UnityEngine;
using ELRENOR;

// Every character in the game gets a voice pack of sound effects specific to how that character speaks
public class CharacterVoicePack : ScriptableObject
{
    /// <summary>
    /// Groups the four clips under one heading in the Inspector.
    /// </summary>
    [Header("SFX")]

    public SFX customerSelected;

    public SFX sendCustomerToStation;
    public SFX receiveProduct;
    public SFX angryExit;
}
