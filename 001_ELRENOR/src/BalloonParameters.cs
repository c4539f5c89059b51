using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using ELRENOR;

/// <summary>
/// Asset loaded from Resources that holds pointer presets, width limits and the balloon prefabs.
/// </summary>
public class BalloonParameters : ScriptableObject
{
    // Class represents all data necessary to create a balloon pointer.
    [System.Serializable]
    public struct BalloonPointer
    {
        /// <summary>
        /// Name used to list and pick the preset.
        /// </summary>
        public string name;
        public Sprite centerSprite;
        public Sprite leftSprite;
        public Sprite rightSprite;
        /// <summary>
        /// Added to the balloon height when the bubble is placed above its target.
        /// </summary>
        public float spriteHeight;
    }
    
    
    // Class represents all data necessary to create an extra dialog balloon.
    [System.Serializable]
    public struct ExtraDialogBalloonDescription
    {
        public string name;
        public DialogBalloon prefab;
    }
    
    // All preset pointers
    public BalloonPointer[] pointers;
    
    // Range of pointer offsets
    [SerializeField] public MinMaxRange minMaxPointerOffset;
    
    // Offset to use a center pointer
    [SerializeField] public MinMaxRange minMaxCenterPointerOffset;
    
    // Maximum width of the balloon
    public float maxWidth = 300;
    
    // Different types of balloon prefabs
    [SerializeField] public CompoundBalloon compoundBalloonPrefab;
    /// <summary>
    /// Used instead of the default compound prefab when the assembler asks for a custom bar
    /// balloon.
    /// </summary>
    [SerializeField] public CompoundBalloon barCompoundBalloonPrefab;
    [SerializeField] public DialogBalloon dialogBalloonPrefab;
    [SerializeField] public ServiceBalloon serviceBalloonPrefab;
    /// <summary>
    /// Keeps the old serialized field name so existing assets still link the prefab.
    /// </summary>
    [FormerlySerializedAs("balloonPrefab")] [SerializeField] public StationBalloon stationBalloonPrefab;
    [SerializeField] public ObjectiveBallon objectiveBallonPrefab;
    [SerializeField] public PhoneBalloon phoneBalloonSendPrefab;
    [SerializeField] public PhoneBalloon phoneBalloonReceivePrefab;
    [SerializeField] public ServiceBalloon barBalloonPrefab;
    
    // Some balloons have a special description list (mostly for cinematics)
    [SerializeField] public List<ExtraDialogBalloonDescription> extraDialogBalloons;

    [SerializeField] 
    public TweetBalloon TweetBalloon;
    [SerializeField] 
    public TrayHintBalloon TrayHintBalloon;
    
    // Returns a list of all names of extra dialog balloons
    public string[] AllExtraBalloonsName()
    {
        // Reads the manager's loaded parameters, not this instance, so it needs the manager
        // singleton to exist.
        string[] names = new string[BalloonManager.Instance.Parameters.extraDialogBalloons.Count];
        
        for(int i = 0; i < BalloonManager.Instance.Parameters.extraDialogBalloons.Count; i++)
        {
            names[i] = BalloonManager.Instance.Parameters.extraDialogBalloons[i].name;
        }

        return names;
    }
    
    // Returns a list of all names of balloon described in pointers variable
    public string[] AllPointersName()
    {
        // The array keeps the order of pointers, so an index into it matches pointers.
        string[] names = new string[BalloonManager.Instance.Parameters.pointers.Length];
        
        for(int i = 0; i < BalloonManager.Instance.Parameters.pointers.Length; i++)
        {
            var bp = BalloonManager.Instance.Parameters.pointers[i];
            names[i] = bp.name;
        }

        return names;
    }
}
