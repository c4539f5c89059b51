/*
 * Per-level settings asset holding display text, UI visibility, tray, score and timing values. The
 * owning location and the scene's customer list are looked up on first access and cached in
 * private fields. The customer list and balancing constraint come from a LevelCustomerList
 * component found in the loaded scenes, so both return null when no such component exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelBalancing : PlayableScriptableObject
{
    [System.Serializable]
    public class UiVisibility
    {
        public bool counter = false;
        public bool hud = true;
        public bool tray = true;
        public bool smcMeter = true;
    }
    
    public enum LocationType
    {
        Lobby,
        Bar,
        Office
    };

    public bool IntroPlayed { get; set; }
    
    [SerializeField]
    public string displayName;
    [SerializeField]
    public string objectiveDescription;
    
    [SerializeField]
    public int levelNumber;
    [SerializeField]
    public ELRENOR.Music overrideLocationAmbienceSFX;
    [SerializeField]
    public bool isChallenge = false;
    [SerializeField]
    public bool isGameIntro = false;
    [SerializeField]
    public LocationType locationType;
    [SerializeField]
    public bool showShop = true;
    
    [SerializeField]
    public bool hideTray = false;
    
    [SerializeField] public bool hasMouse = true;
    
    // NOTE: when adding new data, make sure it's duplicated in IngamePlayableSettings.cs
    // It is better if the duplication is visually similar.
    [SerializeField]
    public int frogsAmount = 1;
    [SerializeField]
    public int overrideTraySize = 4; // deprecated
    [SerializeField]
    public int traySize = 4;
    [SerializeField]
    public CustomerConstraint balancingConstraint;
    [SerializeField]
    public bool cinematicBalance = true;
    [SerializeField]
    public List<PlayableScriptableObject> IngamePlayableData;
    /// <summary>
    /// The defaults are three ascending thresholds: 100, 200 and 300.
    /// </summary>
    [SerializeField]
    public int[] starScore = new [] {100, 200, 300};
    [SerializeField]
    public int serviceDuration = 300000; // Default 5 minutes.
    [SerializeField]
    public ScriptableObject ObjectiveSettings;

    [SerializeField] public UiVisibility uiVisibility;
    
    private Location _location;
    public Location location
    {
        get
        {
            // A found location is cached. If no location lists this asset, the manifest is
            // searched again on every access and null is returned.
            if (!_location)
            {
                LevelsManifest manifest = ELRENOR.ScriptableObjectSingleton<LevelsManifest>.Instance;
                foreach (var location in manifest.GetLocations(null))
                {
                    foreach (var levelComposition in location.levels)
                    {
                        if (levelComposition.balancing == this)
                        {
                            _location = location;
                            // This break only leaves the inner loop, and the outer loop keeps
                            // scanning. If a later location also lists this asset, it overwrites
                            // the cached value.
                            break;
                        }
                    }
                }
            }
            return _location;
        }
    }


    private LevelCustomerList _customerListHolder;
    public LevelCustomerList CustomerListHolder
    {
        get
        {
            if (!_customerListHolder)
            {
                // A destroyed component tests false in Unity's bool check, so after a scene change
                // the next access searches again.
                _customerListHolder = GameObject.FindObjectOfType<LevelCustomerList>();
            }
            return _customerListHolder;
        }
    }

    public CustomerConstraint GetBalancingConstraints()
    {
        // The backing field is read only after the property call has filled it, when a holder
        // exists.
        return CustomerListHolder ? _customerListHolder.balancingConstraint : null;
    }

    public List<CustomerParameters> customerOrderList
    {
        get { return CustomerListHolder ? _customerListHolder.customerList : null; }
    }

    public bool HasObjective()
    {
        // A null description also counts as having an objective, because null equals neither the
        // empty string nor "none".
        return objectiveDescription != string.Empty && objectiveDescription != "none";
    }
}
