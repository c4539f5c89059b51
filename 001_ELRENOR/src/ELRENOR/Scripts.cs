/*
 * Runs a sticker-collection screen and loads a build's JSON settings into shared singletons,
 * alongside a few small transform and material helper components. The collection window rebuilds
 * one button per sticker group and draws every placed sticker as a textured quad on a 3D book. It
 * stays in sync with the group buttons, the per-group sticker grid and each sticker cell through
 * GameEventSystem events, which each component registers with itself as owner and drops in
 * OnDisable. LoadJsonConfigData resolves a JSON path through ConfigManager, overwrites its build
 * object from that file, copies the values into Config, Localization and SplashScreenParameters,
 * and finally raises Config.OnLoaded.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;
using ELRENOR;
using TMPro;
using System;
using Random = UnityEngine.Random;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps the selected sticker group, a star progress bar and a diamond counter, and redraws the 3D
/// book whenever a sticker is placed or removed.
/// </summary>
public class StickerCollectionWindow : PopupBaseWindow
{


    public enum eMetaGameWindowMode
    {
        edit = 0,
        shop = 1
    }

    //game logic fields

    [SerializeField]
    private Transform groupButtonContainer = null;

    [SerializeField]
    private StickerGroupButtonUI groupButtonPrefab = null;

    [SerializeField]
    private GameObject stickersSection = null;

    [SerializeField]
    private GameObject colorsSection = null;

    [SerializeField]
    private Image starsProgressImage = null;

    [SerializeField]
    private TextMeshProUGUI starsText = null;

    [SerializeField]
    private TextMeshProUGUI diamondsText = null;

    [SerializeField]
    private Material stickerMaterial;

    [SerializeField]
    private GameObject sticker3DObjectPrefab = null;

    [SerializeField]
    private GameObject book3DObject = null;

    [SerializeField]
    private MetaGameSectionHeaderUI stickerHeader = null;

    [SerializeField]
    private MetaGameSectionHeaderUI colorsHeader = null;

    /// <summary>
    /// Set by GoToEditMode and read by OnRemoveStickerPressed, so the remove button acts on
    /// whichever sticker last entered edit mode; it stays null until then.
    /// </summary>
    StickerData currentEditedSticker;
    /// <summary>
    /// Written only by the stickerGroupButtonPressed handler; StickerGroupContainerUI reads it and
    /// falls back to group 0 while it is still null.
    /// </summary>
    public StickerGroup CurrentStickerGroup
    {
        get { return _currentStickerGroup; }
    }

    private StickerGroup _currentStickerGroup;
    //animations fields
    private eMetaGameWindowMode _currentMode;

    private Animator _collectionanimator;
    /// <summary>
    /// Fetches the Animator on this object on first use and caches it; the setter can supply
    /// another one.
    /// </summary>
    public Animator CollectionAnimator
    {
        get
        {
            if (_collectionanimator == null)
            {
                _collectionanimator = this.GetComponent<Animator>();
            }
            return _collectionanimator;
        }
        set { _collectionanimator = value; }
    }

    /// <summary>
    /// The order matters: buttons are built and listeners added before group 0 is announced, so the
    /// new buttons and this window both receive that first press.
    /// </summary>
    private void OnEnable()
    {
        // Clears the buttons from an earlier enable so that re-enabling does not stack duplicates.
        groupButtonContainer.DestroyAllChildren();
        for (int i = 0; i < ScriptableObjectSingleton<StickerManager>.Instance.groups.Length; i++)
        {
            StickerGroup group = ScriptableObjectSingleton<StickerManager>.Instance.groups[i];
            StickerGroupButtonUI instance = Instantiate(groupButtonPrefab);
            instance.transform.SetParent(groupButtonContainer, false);
            instance.InitWithStickerGroup(group);
            // Only index 0 starts highlighted, which matches the group announced a few lines
            // below.
            instance.SetSelected(i == 0);
        }

        // Passing this as owner lets UnregisterFromAllEvents in OnDisable drop all four listeners
        // in one call.
        GameEventSystem.Events.diamondsCountChanged.AddListener(RefreshDiamondCount, this);
        GameEventSystem.Events.stickerPlaced.AddListener(RefreshStickers, this);
        GameEventSystem.Events.stickerRemoved.AddListener(RefreshStickers, this);
        GameEventSystem.Events.stickerGroupButtonPressed.AddListener(StickerGroupPressed, this);

        // Sets _currentStickerGroup and highlights button 0 through the normal event path; groups
        // must hold at least one entry or this index throws.
        GameEventSystem.Events.stickerGroupButtonPressed.Invoke(ScriptableObjectSingleton<StickerManager>.Instance.groups[0]);

        int starsCount = ScoreSystem.GetTotalStars();
        // The float divisor keeps the fill from truncating to 0; for example 45 stars gives a fill
        // of 0.25 and the text "45/180".
        starsProgressImage.fillAmount = starsCount / 180f;
        starsText.text = starsCount + "/180";

        RefreshDiamondCount();
        RefreshStickers();

        stickerHeader.SetSelected(true);
        colorsHeader.SetSelected(false);
    }

    private void StickerGroupPressed(StickerGroup arg0)
    {
        _currentStickerGroup = arg0;
    }

    /// <summary>
    /// Adapts the sticker events' StickerData signature to the parameterless refresh.
    /// </summary>
    private void RefreshStickers(StickerData arg0)
    {
        RefreshStickers();
    }

    /// <summary>
    /// Rebuilds the book from scratch by destroying every sticker object and recreating one per
    /// placed sticker.
    /// </summary>
    public void RefreshStickers()
    {
        // Starting depth for randomly placed stickers; because it grows by 0.001 for every sticker
        // in AllStickers order, placed or not, the third sticker always gets 0.592.
        var minZ = 0.59f;

        book3DObject.transform.DestroyAllChildren();

        foreach (var stickerData in ScriptableObjectSingleton<StickerManager>.Instance.AllStickers())
        {
            if (StickerManager.IsPlaced(stickerData))
            {
                AddSticker(stickerData, minZ);
            }

            // Incremented outside the IsPlaced check so that a sticker's depth depends on its
            // index and not on how many are placed.
            minZ = minZ + 0.001f;
        }
    }

    /// <summary>
    /// Creates one sticker quad under the book, either at its saved position or at a new random one
    /// that is then saved.
    /// </summary>
    private void AddSticker(StickerData someData,float z)
    {
        // Copying the base material gives each quad its own texture without changing the shared
        // material asset.
        Material instanceMaterialSticker = new Material(stickerMaterial);
        instanceMaterialSticker.mainTexture = someData.StickerImage.texture;

        GameObject instanceSticker = Instantiate(sticker3DObjectPrefab);
        instanceSticker.transform.SetParent(book3DObject.transform, false);
        instanceSticker.GetComponent<MeshRenderer>().material = instanceMaterialSticker;

        // Vector3.left is the marker StickerUI stores when it places a sticker that has no
        // position yet, so marked entries take the random branch below.
        if (StickerManager.IsPlaced(someData) && StickerManager.GetStickerPosition(someData).Position() != Vector3.left)
        {
            instanceSticker.transform.localPosition = StickerManager.GetStickerPosition(someData).Position();
            // A quad on the negative-z side of the book has its x scale mirrored so the image
            // reads correctly from that side.
            if (instanceSticker.transform.localPosition.z < 0.0f)
            {
                instanceSticker.transform.localScale = new Vector3(-instanceSticker.transform.localScale.x, instanceSticker.transform.localScale.y, instanceSticker.transform.localScale.z);
            }
        }
        else
        {
            // Range(0,100) on ints yields 0 to 99, so values 51 to 99 pick +z and the rest pick
            // -z.
            float randomZ = UnityEngine.Random.Range(0, 100) > 50 ? z : -z;

            if (randomZ < 0.0f)
            {
                instanceSticker.transform.localScale = new Vector3(-instanceSticker.transform.localScale.x, instanceSticker.transform.localScale.y, instanceSticker.transform.localScale.z);
            }

            // x falls in [-0.36, 0.36] and y in [-0.4, 0.4], with z holding the sticker's depth
            // slot.
            instanceSticker.transform.localPosition = new Vector3(UnityEngine.Random.Range(-0.36f, 0.36f), UnityEngine.Random.Range(-0.4f, 0.4f), randomZ);

            // Saving the random position replaces the Vector3.left marker, since |z| is at least
            // 0.59, so later refreshes take the saved-position branch and the sticker stays put.
            StickerManager.PlaceSticker(someData, new StickerManager.StickerPosition(instanceSticker.transform.localPosition, 1));
        }

        
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public void GoToShopMode()
    {
        CollectionAnimator.SetTrigger("Shop");
    }

    /// <summary>
    /// Records the sticker for the remove button and fires the animator's "Edit" trigger.
    /// </summary>
    public void GoToEditMode(StickerData arg0)
    {
        currentEditedSticker = arg0;
        CollectionAnimator.SetTrigger("Edit");
    }

    /// <summary>
    /// Relies on GoToEditMode having run first; the stickerRemoved event also reaches
    /// RefreshStickers here, which redraws the book without the sticker.
    /// </summary>
    public void OnRemoveStickerPressed()
    {
        StickerManager.RemoveSticker(currentEditedSticker);
        GameEventSystem.Events.stickerRemoved.Invoke(currentEditedSticker);
    }

    private void RefreshDiamondCount()
    {
        diamondsText.text = ScoreSystem.GetAvailableDiamonds().ToString();
    }

    /// <summary>
    /// Each opening resets the window to the stickers section with the colors section hidden.
    /// </summary>
    public override void OnOpening()
    {
        base.OnOpening();
        stickersSection.SetActive(true);
        colorsSection.SetActive(false);
    }

}

/// <summary>
/// A group tab that shows the group name, the purchased-sticker count and a highlight when its
/// group is the selected one.
/// </summary>
public class StickerGroupButtonUI : ELRENORMono
{
    [SerializeField]
    private TextMeshProUGUI groupNameText = null;

    [SerializeField]
    private TextMeshProUGUI countText = null;

    [SerializeField]
    private Color selectedTextColor;

    [SerializeField]
    private Color defaultTextColor;

    [SerializeField]
    private Color selectedBGColor;

    [SerializeField]
    private Color defaultBGColor;

    [SerializeField]
    private Image backgroundSprite = null;

    private StickerGroup _group;
    
    /// <summary>
    /// Every button listens to the same event, so one press updates the highlight of the whole row.
    /// </summary>
    private void OnEnable()
    {
        GameEventSystem.Events.stickerGroupButtonPressed.AddListener(OnStickerGroupClicked, this);
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    /// <summary>
    /// The count is worked out once here; for example 3 purchased out of 10 stickers shows "3/10".
    /// </summary>
    public void InitWithStickerGroup(StickerGroup group)
    {
        _group = group;
        groupNameText.text = group.displayName;

        //count how many purchased stickers
        int purchasedStickersCount = 0;

        foreach (var sticker in group.stickers)
        {
            if (StickerManager.HasPurchasedSticker(sticker))
            {
                purchasedStickersCount++;
            }

        }

        countText.text = purchasedStickersCount + "/" + group.stickers.Count;
    }

    private void OnStickerGroupClicked(StickerGroup arg0)
    {
        // Compares by reference, so only the button built for the pressed group instance lights
        // up.
        SetSelected(arg0 == _group);
    }

    public void SetSelected(bool selected)
    {
        if (selected)
        {
            groupNameText.color = selectedTextColor;
            countText.color = selectedTextColor;
            backgroundSprite.color = selectedBGColor;
        }
        else
        {
            groupNameText.color = defaultTextColor;
            countText.color = defaultTextColor;
            backgroundSprite.color = defaultBGColor;
        }
    }

    /// <summary>
    /// Announces the group to every listener: the buttons, the collection window and the sticker
    /// grid.
    /// </summary>
    public void OnButtonPressed()
    {
        GameEventSystem.Events.stickerGroupButtonPressed.Invoke(_group);
    }
}

/// <summary>
/// Fills its own transform with one StickerUI cell per sticker in the selected group and swaps the
/// cells when another group is pressed.
/// </summary>
public class StickerGroupContainerUI : ELRENORMono
{
    [SerializeField] 
    private StickerUI stickerPrefab = null;

    [SerializeField]
    private MetaGameSectionHeaderUI header = null;

    [SerializeField]
    private GameObject stickersGroupList = null;

    public void OnEnable()
    {
        // Needs a StickerCollectionWindow in the scene; before any group press the current group
        // is null, so group 0 is used.
        StickerGroup group = FindObjectOfType<StickerCollectionWindow>().CurrentStickerGroup;
        if (group == null)
        {
            group = ScriptableObjectSingleton<StickerManager>.Instance.groups[0];
        }

        InitWithGroup(group);
        GameEventSystem.Events.stickerGroupButtonPressed.AddListener(OnStickerGroupClicked, this);
        header.SetSelected(true);
        stickersGroupList.SetActive(true);
    }


    /// <summary>
    /// Destroys the cells and hides the list, so the next OnEnable rebuilds them from the current
    /// group.
    /// </summary>
    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
        transformCached.DestroyAllChildren();

        header.SetSelected(false);
        stickersGroupList.SetActive(false);
    }

    private void OnStickerGroupClicked(StickerGroup arg0)
    {
        InitWithGroup(arg0);
    }

    /// <summary>
    /// Clears old cells first; SetParent with false keeps the prefab's local layout values under
    /// the container.
    /// </summary>
    private void InitWithGroup(StickerGroup group)
    {
        transformCached.DestroyAllChildren();
        foreach (StickerData sticker in group.stickers)
        {
            StickerUI instance = Instantiate(stickerPrefab);
            instance.InitWithData(sticker);
            instance.transform.SetParent(transformCached, false);
        }
        
    }
}

/// <summary>
/// One sticker cell that picks its look and its click action from star requirement, purchase state
/// and placement.
/// </summary>
public class StickerUI : MonoBehaviour
{
    [SerializeField]
    private Image stickerImage = null;

    [SerializeField]
    private Image stickerBackgroundImage = null;

    [SerializeField]
    private GameObject lockedGroup = null;

    [SerializeField]
    private GameObject stickerPriceArea = null;

    [SerializeField]
    private TextMeshProUGUI stickerPriceText = null;

    [SerializeField]
    private TextMeshProUGUI starsRequiredText = null;

    //sprites
    [SerializeField]
    private Sprite placedSprite;

    [SerializeField]
    private Sprite availableSprite;

    [SerializeField]
    private Sprite buyableSprite;

    [SerializeField]
    private Sprite lockedSprite;

    private StickerData _data;
    private eState _currentState;

    /// <summary>
    /// Set by RefreshUI and read by OnButtonPressed, so the click action always matches what the
    /// cell last showed.
    /// </summary>
    private enum eState
    {
        locked=0,
        placed = 1,
        available =2,
        buyable = 3
    }

    public void InitWithData(StickerData data)
    {
        _data = data;
        RefreshUI();
    }

    private void OnEnable()
    {
        GameEventSystem.Events.stickerDataChanged.AddListener(OnStickerDataChanged, this);
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    /// <summary>
    /// stickerDataChanged is broadcast to every cell, so each one redraws only for its own sticker.
    /// </summary>
    private void OnStickerDataChanged(StickerData arg0)
    {
        if (arg0 == _data)
        {
            RefreshUI();
        }
    }

    /// <summary>
    /// The star check comes first; with starsRequired 50 and 40 total stars the cell shows locked
    /// even if the sticker was purchased, otherwise purchased stickers show placed or available and
    /// the rest show the diamond price.
    /// </summary>
    public void RefreshUI()
    {
        stickerImage.sprite = _data.StickerImage;


        if (_data.starsRequired > ScoreSystem.GetTotalStars() )
        {
            lockedGroup.SetActive(true);
            stickerPriceArea.SetActive(false);
            stickerImage.color = Color.grey;
            stickerBackgroundImage.sprite = lockedSprite;
            starsRequiredText.text = _data.starsRequired.ToString();
            _currentState = eState.locked;

        }
        else
        {
            lockedGroup.SetActive(false);
            stickerImage.color = Color.white;
            if ( StickerManager.HasPurchasedSticker(_data))
            {   
                if (StickerManager.IsPlaced(_data))
                {
                    _currentState = eState.placed;
                    stickerBackgroundImage.sprite = placedSprite;
                }
                else
                {
                    _currentState = eState.available;
                    stickerBackgroundImage.sprite = availableSprite;
                }
                stickerPriceArea.SetActive(false);
            }
            else
            {
                stickerBackgroundImage.sprite = buyableSprite;
                stickerPriceArea.SetActive(true);
                stickerPriceText.text = _data.diamondPrice.ToString();
                _currentState = eState.buyable;
            }
        }


    }

    /// <summary>
    /// Locked cells ignore clicks, placed ones open edit mode, available ones are placed and then
    /// edited, and buyable ones open the purchase popup.
    /// </summary>
    public void OnButtonPressed()
    {
        switch (_currentState)
        {
            
                case eState.locked:
                   
                    return;

                case eState.placed:
                    GameEventSystem.Events.stickerWindowEdit.Invoke(_data);
                    return;

                case eState.available:
                    // Vector3.left marks the sticker as having no position yet, so the window's
                    // AddSticker picks a random spot and saves it.
                    StickerManager.StickerPosition stickerPosition = new StickerManager.StickerPosition(Vector3.left, 1);
                    StickerManager.PlaceSticker(_data, stickerPosition);
                    // stickerPlaced fires first so the book is redrawn with the new sticker before
                    // edit mode opens.
                    GameEventSystem.Events.stickerPlaced.Invoke(_data);
                    GameEventSystem.Events.stickerWindowEdit.Invoke(_data);
                    return;

            case eState.buyable:
                // Opens the purchase popup and hands it this cell's sticker.
                PurchaseStickerPopup purchaseStickerPopup = PopupManager.PopWindow<PurchaseStickerPopup>(PopupManager.popupList.purchaseStickerPopup, false, false);
                purchaseStickerPopup.InitWithStickerData(_data);
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
/// <summary>
/// Because of ExecuteInEditMode this also runs in the editor, keeping the shadow under the pelvis
/// on x while taking y and z from the character root.
/// </summary>
[ExecuteInEditMode]
public class CharacterShadow : MonoBehaviour
{
    public Transform character;
    public Transform pelvis;

    void LateUpdate()
    {
        // Does nothing until both transforms are assigned.
        if (!character || !pelvis)
            return;
        transform.position = new Vector3(pelvis.position.x, character.position.y, character.position.z);
    }
}

/// <summary>
/// Persistent holder of build-wide settings, whose values LoadJsonConfigData overwrites from JSON.
/// </summary>
public class Config : PersistentSingleton<Config>
{
    public string copyrightNotice;

    public string gameTitle;

    public bool isCollectorsEdition;

    public bool isDisableExternalLinks;

    public bool isDisableSDKs;

    public bool isDisableSteam;

    public bool EnableDebugLogging;

    public SplashContainer[] splashScreens = null;

    public SystemLanguage[] supportedLanguages = null;

    /// <summary>
    /// Raised at the end of LoadJsonConfigData's loading coroutine, whether or not a config was
    /// read.
    /// </summary>
    public UnityEvent OnLoaded;


    public SystemLanguage[] getSystemLanguages()
    {
        return supportedLanguages;
    }

    /// <summary>
    /// Joins language names with " : "; for example English and French give "English : French", and
    /// an empty array gives an empty string.
    /// </summary>
    public string SupportedLanguagesStr()
    {
        string retVal = string.Empty;
        for (int i = 0; i < this.supportedLanguages.Length; i++)
        {
            if (i > 0 && i < supportedLanguages.Length)
            {
                retVal += " : ";
            }
            retVal += this.supportedLanguages[i];
        }

        return retVal;
    }
    

    public override string ToString()
    {
        return string.Format("{0}, " +
                             "SupportedLanguages: {1}, " +
                             "UseExternalLinks: {2}, " +
                             "UseSdKs: {3}, " +
                             "UseSteam: {4}, " +
                             "CopyrightNotice: {5}, " +
                             "GameTitle: {6}",
                                base.ToString(),
                                SupportedLanguagesStr(),
                                this.isDisableExternalLinks,
                                this.isDisableSDKs,
                                this.isDisableSteam,
                                this.copyrightNotice,
                                this.gameTitle);
    }
}
/// <summary>
/// Keeps character head and frozen objects feet attached to Skeleton;
/// Also restores local scale after swapping character skeletons and to keep correct outilne width on characters which have scaling on root.
/// </summary>
[ExecuteInEditMode]
public class HeadGroup : MonoBehaviour
{
    public Transform theParent;
    public bool scaleCompensate;
    public Transform skeletonScaleBone;
    public Transform head;
    public Material headMaterial;
    public Material bodyMaterial;

    /// <summary>
    /// Caching the shader property ID avoids looking up the name on every SetFloat and GetFloat
    /// call.
    /// </summary>
    static protected int outlineWidthHash = Shader.PropertyToID("_OutlineWidth");

    void Awake()
    {
        ReScale();
    }

    void LateUpdate()
    {
        ReParent();
    }

    /// <summary>
    /// Called from LateUpdate so the copy happens after animation has moved the parent bone each
    /// frame.
    /// </summary>
    public void ReParent()
    {
        if (!theParent)
            return;

        transform.position = theParent.position;
        transform.rotation = theParent.rotation;
    }

    /// <summary>
    /// Copies the bone's local scale only when scaleCompensate is off and a bone is assigned, and
    /// only once in Awake unless called again.
    /// </summary>
    public void ReScale()
    {
        if (!scaleCompensate)
        {
            if (skeletonScaleBone)
            {
                transform.localScale = skeletonScaleBone.localScale;
            }
        }
    }

    /// <summary>
    /// Divides the body's outline width by the product of the group's and head's average scales;
    /// for example a group scale of 2 and a head scale of 0.5 leave the width equal to the body's.
    /// </summary>
    public void AutoCorrectHeadOutlineWidth()
    {
        if (!headMaterial || !bodyMaterial || !head)
            return;

        float scale = (transform.localScale.x + transform.localScale.y + transform.localScale.z) / 3;
        float scale2 = (head.localScale.x + head.localScale.y + head.localScale.z) / 3;
        // correct head's outlineWidth based on its transform's local scale
        headMaterial.SetFloat(outlineWidthHash, bodyMaterial.GetFloat(outlineWidthHash) / (scale * scale2));
    }
}
/// <summary>
/// One splash-screen entry that JsonUtility fills from the config file's splash list; it is copied
/// into Config.splashScreens.
/// </summary>
[Serializable]
public class SplashContainer
{
    public string video;
    public string image;
    public float fadeInTime;
    public float fadeOutTime;
    public float[] scale;
    public float scaleTime;
    public float stayTime;
    public bool animated;
}

/// <summary>
/// While the editor is not playing, this moves the object to x = -1000 every frame to keep it out
/// of the scene view.
/// </summary>
[ExecuteInEditMode]
public class EditorHideInScene : MonoBehaviour
{

    void Update()
    {
        if (!UnityEngine.Application.isPlaying)
        {
            transform.position = Vector3.left * 1000.0f;
        }
    }
}

namespace ELRENOR
{
    [Serializable]
    public abstract class BaseResourceReference
    {

        public abstract System.Type ReferenceType { get; }

        public abstract UnityEngine.Object Resource { get; set; }
    }
}

/// <summary>
/// Reads the build's JSON config in a coroutine chain, then copies its values into Config,
/// Localization and SplashScreenParameters.
/// </summary>
public class LoadJsonConfigData : ELRENORMono
{
    private string _configFile;
    private ConfigBuildObject _configBuildObject;

    public ConfigManager ConfigManager;

    private string _textData;
    private byte[] _byteData;

    string rootPath;

    private Sprite _loadedSprite; 
    
    /// <summary>
    /// The ConfigManager field must be assigned in the inspector, and the build object must exist
    /// before the coroutine so FromJsonOverwrite has a target.
    /// </summary>
    void Awake()
    {
      rootPath = Application.streamingAssetsPath;
      _configBuildObject = new ConfigBuildObject();
      _configFile = ConfigManager.GetConfig();

      Debug.Log("Loading config "+_configFile);
      StartCoroutine(ReadAndFetchSplashScreenManager());
    }

    /// <summary>
    /// Turns language names into SystemLanguage values and copies flags and texts from the build
    /// object into Config.
    /// </summary>
    void FetchConfig()
    {
        Debug.Log("fetchconfig".InRed());
        if (_configBuildObject != null)
        {
            var stringLanguage = _configBuildObject.supportedLanguages.ToArray();
            List<SystemLanguage> systemlanguagetoFetch = new List<SystemLanguage>();
            for (int i = 0; i < stringLanguage.Length; i++)
            {
                var languageconvert = ConvertStringToSystemLanguage(stringLanguage[i]);
                // Names that match no SystemLanguage member come back as Unknown and are dropped.
                if (languageconvert != SystemLanguage.Unknown)
                {
                    systemlanguagetoFetch.Add(languageconvert);
                }
            }
            Config.Instance.supportedLanguages = systemlanguagetoFetch.ToArray();
            
            Debug.Log("removing some language");

            Localization.Instance.UpdateLanguageSystems(Config.Instance.supportedLanguages);
            // With exactly one supported language, that language is loaded at once.
            if (Config.Instance.supportedLanguages.Length == 1)
            {
                Localization.Instance.LoadLanguage(systemlanguagetoFetch[0]);
            }
            Debug.Log("number of languages after removing some "+Localization.Instance.supportedLanguages.Length);
            
            if (!string.IsNullOrEmpty(_configBuildObject.copyrightNotice))
            {
                Config.Instance.copyrightNotice = _configBuildObject.copyrightNotice;
            }
            Config.Instance.isDisableExternalLinks = _configBuildObject.isDisableExternalLinks;
            Config.Instance.isDisableSDKs = _configBuildObject.isDisableSDKs;
            Config.Instance.isDisableSteam = _configBuildObject.isDisableSteam;

            Config.Instance.isCollectorsEdition = _configBuildObject.isCollectorsEdition;

            Config.Instance.EnableDebugLogging = _configBuildObject.EnableDebugLogging;
            // Only collector's edition builds replace the window title with the configured game
            // title.
            if (Config.Instance.isCollectorsEdition)
            {
                ChangeNameWindowTitle.ChangeName(Application.productName.ToString(), _configBuildObject.gameTitle);
            }
        }
    }

    /// <summary>
    /// backgroundType is matched exactly and case-sensitively; any value other than "color" or
    /// "sprite" leaves the background settings unchanged.
    /// </summary>
    IEnumerator FetchSplashScreenParameters()
    {
        Debug.Log("Enter FetchSplashScreenParameters");

        Debug.Log("splashScreenObject ??  " + _configBuildObject);

        Debug.Log("background type"+ _configBuildObject.backgroundType);
        Debug.Log("background sprite "+ _configBuildObject.backgroundSprite);
        Debug.Log("background color "+ _configBuildObject.backgroundColor);
        Debug.Log("can tap to skip "+ _configBuildObject.isTapToSkip);
        Debug.Log("container count "+ (_configBuildObject.splashContainer != null ? _configBuildObject.splashContainer.Count : 0));
        if (_configBuildObject.splashContainer != null && _configBuildObject.splashContainer.Count > 0)
            Debug.Log(_configBuildObject.splashContainer[0]);
        if (_configBuildObject.backgroundType.Equals("color"))
        {
            ScriptableObjectSingleton<SplashScreenParameters>.Instance.backgroundType = SplashScreenParameters.eSplashScreenBackgroundType.color;
            ScriptableObjectSingleton<SplashScreenParameters>.Instance.backgroundColor = _configBuildObject.backgroundColor;
            Debug.Log("Enter FetchSplashScreenParameters background color");
        }
        else if(_configBuildObject.backgroundType.Equals("sprite"))
        {
            ScriptableObjectSingleton<SplashScreenParameters>.Instance.backgroundType = SplashScreenParameters.eSplashScreenBackgroundType.sprite;
            // Waits for the nested load, which returns its result through the _loadedSprite field.
            yield return LoadSpriteFromPath(Path.Combine(rootPath, _configBuildObject.backgroundSprite));
            ScriptableObjectSingleton<SplashScreenParameters>.Instance.backgroundSprite = _loadedSprite;

            Debug.Log("Enter FetchSplashScreenParameters background sprite");
        }
                
        ScriptableObjectSingleton<SplashScreenParameters>.Instance.canTapToSkip = _configBuildObject.isTapToSkip;
        Debug.Log("Enter FetchSplashScreenParameters can tap to skip");
        // A missing splash list keeps the splashScreens already set on Config.
        if (_configBuildObject.splashContainer != null)
        {
            Config.Instance.splashScreens = _configBuildObject.splashContainer.ToArray();
        }

        Debug.Log("Number of splashes " + ScriptableObjectSingleton<SplashScreenParameters>.Instance.splashs.Count);
    }

    /// <summary>
    /// _textData is cleared first so a stale value cannot pass as a successful read; a failed read
    /// nulls _configBuildObject, which ReadAndFetchSplashScreenManager checks.
    /// </summary>
    IEnumerator FetchJsonData()
    {
        _textData = null;
        yield return LoadTextFromPath(_configFile);

        string dataAsJson = _textData;

        if (_textData==null)
        {
            _configBuildObject = null;
            Debug.Log("splash screen object null");
            yield break;  
        }
        Debug.Log(dataAsJson);
        try
        {
            // Overwrites the existing object in place, so fields absent from the JSON keep their
            // constructor defaults.
            JsonUtility.FromJsonOverwrite(dataAsJson, _configBuildObject); 
        }
        catch (System.Exception e)
        {
            // Logs the parse error and then rethrows it.
            Debug.LogError("json error" + e);
            throw;
        }
        FetchConfig();
    }

    IEnumerator LoadTextFromPath(string path)
    {
        yield return ReadTextCoroutine(path);
        if (_textData == null)
        {
            Debug.Log("Text data not load from path " + path);
        }
    }

    /// <summary>
    /// Both result fields are reset before reading so an earlier sprite or byte array is never
    /// reused.
    /// </summary>
    IEnumerator LoadSpriteFromPath(string path)
    {
        _loadedSprite = null;
        _byteData = null;
        yield return ReadByteCoroutine(path);

        if (_byteData == null)
        {
            Debug.Log("Can't load image data... : ");
        }

        // Create a dummy texture, tex will be swapped by the LoadImage call
        Texture2D tex = new Texture2D(2, 2);
        tex.LoadImage(_byteData);
        // A zero pivot puts the sprite's origin at its bottom-left corner.
        _loadedSprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.zero);
    }

    /// <summary>
    /// Paths containing "://", such as URL-style streaming-asset paths, are fetched with
    /// UnityWebRequest; other paths are read straight from disk.
    /// </summary>
    IEnumerator ReadTextCoroutine(string path)
    {
        Debug.Log("Enter read text coroutine path : "+path);
        if(path.Contains("://"))
        {
            UnityWebRequest www = UnityWebRequest.Get(path);
            yield return www.SendWebRequest();
            _textData = www.downloadHandler.text;
            // Trims leading and trailing whitespace from the downloaded text before it is parsed.
            _textData = _textData.Trim();
        }
        else
        {
            try
            {
                _textData = File.ReadAllText(path);
            }
            catch (Exception e)
            {
                // File errors become a null result, which FetchJsonData treats as a missing
                // config.
                Debug.Log("Could not read text file " + path + " : " + e.Message);
                _textData = null;
            }
        }        
    }

    IEnumerator ReadByteCoroutine(string path)
    {
        if (path.Contains("://"))
        {
            UnityWebRequest www = UnityWebRequest.Get(path);
            yield return www.SendWebRequest();
            _byteData = www.downloadHandler.data;
        }
        else
        {
            _byteData = File.ReadAllBytes(path);
        }
    }

    /// <summary>
    /// Loads the JSON first, applies splash settings only if a config was read, then raises
    /// Config.OnLoaded in both cases.
    /// </summary>
    IEnumerator ReadAndFetchSplashScreenManager()
    {
        yield return FetchJsonData();

        if (_configBuildObject != null)
        {
            yield return FetchSplashScreenParameters();
        }
        else{
            Debug.LogError("SplashScreen SKIPPED");
        }

        Config.Instance.OnLoaded.Invoke();

    }

    /// <summary>
    /// Matches the enum member name exactly, so "French" gives French while "french" gives Unknown.
    /// </summary>
    SystemLanguage ConvertStringToSystemLanguage(string language)
    {

        Array systemlanguage = Enum.GetValues(typeof(SystemLanguage));
        foreach (var systemlanguagefetched in systemlanguage)
        {
            if (systemlanguagefetched.ToString().Equals(language))
            {
                return (SystemLanguage)systemlanguagefetched;
            }
        }
        return SystemLanguage.Unknown;
    }

}

/// <summary>
/// Turns the selected build type into the path of that build's JSON config under streaming assets.
/// </summary>
public class ConfigManager : ScriptableObjectSingleton<ConfigManager>
{
    public enum BuildType
    {
        PC_AND_MAC_PELLANO_AND_ZYLOM,
        CLEAN_PC,
        STEAM_PC_AND_MAC,
        ANDROID_CLEAN_FULL_APK,
        ANDROID_CLEAN_APK_AND_OBB,
        BIG_FISH_PC,
        BIG_FISH_MAC
    }

    [SerializeField]
    private string androidCleanApkObbConfig;

    [SerializeField]
    private string androidCleanFullApkConfig;

    [SerializeField]
    private string bigFichMacConfig;

    [SerializeField]
    private string bigFishPcConfig;

    [SerializeField]
    private string cleanPcConfig;

    [SerializeField]
    private string pellaNoPcAndMacConfig;

    [SerializeField]
    private string steamConfig;

    [SerializeField]
    private string config;


    [SerializeField]
    private BuildType buildType;

    [SerializeField]
    private string path;

    /// <summary>
    /// Every listed build type resolves through the shared config field; an integer cast to a value
    /// outside the enum reaches the exception.
    /// </summary>
    public string GetConfig()
    {
        switch (buildType)
        {
            case BuildType.PC_AND_MAC_PELLANO_AND_ZYLOM:
                return FullPath(config);
            case BuildType.CLEAN_PC:
                return FullPath(config);
            case BuildType.STEAM_PC_AND_MAC:
                return FullPath(config);
            case BuildType.ANDROID_CLEAN_FULL_APK:
                return FullPath(config);
            case BuildType.ANDROID_CLEAN_APK_AND_OBB:
                return FullPath(config);
            case BuildType.BIG_FISH_PC:
                return FullPath(config);
            case BuildType.BIG_FISH_MAC:
                return FullPath(config);
        }
        throw new Exception("Unknown build type " + buildType);
    }

    /// <summary>
    /// For example path "Configs" and config "main" give streamingAssetsPath/Configs/main.json; the
    /// parameter shadows the field of the same name.
    /// </summary>
    private string FullPath(string config)
    {

        string directoryPath = Path.Combine(Application.streamingAssetsPath, path);
        string configName = config + ".json";

        string selectedConfigFilePath = Path.Combine(directoryPath, configName);
        return selectedConfigFilePath;
    }
}
