/*
 * Singleton that creates the game's UI balloons and keeps track of the one balloon for the
 * compound in progress. Each creation method takes a prefab from BalloonParameters, either the one
 * passed in or a default. It instantiates the prefab in a new balloon canvas at a world position,
 * or in a canvas the caller supplies, then sets its text, pointer or data. Game events drive the
 * compound balloon: compoundStarting stores the assembler, the first step builds the balloon,
 * later steps update it, and finishing, cancelling or finishing product work closes it. Cinematic
 * events close dialog balloons, and the outro destroys most child balloons.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using Random = System.Random;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using System;
using DG.Tweening;
using UnityEngine.Serialization;

public class BalloonManager : Singleton<BalloonManager>
{
    //------------------VARIABLES-------------------

    #region Parameters

    private BalloonParameters _parameters;

    public BalloonParameters Parameters
    {
        get
        {
            // Loads the asset from Resources on first access. If the asset is missing or is not a
            // BalloonParameters, the field stays null and every later access tries the load again.
            return _parameters
                ? _parameters
                : _parameters = Resources.Load("Parameters/BalloonParameters") as BalloonParameters;
        }
    }

    #endregion


    /// <summary>
    /// Cleared only in OnCompoundFinished. CloseCompoundBalloon closes the balloon but keeps this
    /// reference.
    /// </summary>
    private CompoundBalloon compoundBalloon;
    private CompoundAssembler currentCompoundAssembler;
    
    
    //------------------GENERIC METHODS-------------------

    void OnEnable()
    {
        // Listeners are added inside a context for this instance, and OnDisable pairs this with
        // UnregisterFromAllEvents(this).
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            
            events.compoundStepFinished.AddListener(OnCompoundFinished);
            events.compoundStep.AddListener(OnCompoundStep);
            events.compoundFirstStep.AddListener(OnCompoundStart);
            
            events.workFinished.AddListener(OnWorkFinished);
            events.compoundStarting.AddListener(OnCompoundStarting);
            
            events.compoundCancelled.AddListener(OnCompoundCancelled);
            events.allCompoundsCancelled.AddListener(OnAllCompoundsCancelled);

            events.introFinished.AddListener(OnCinematicFinished);
            events.outroFinished.AddListener(OnCinematicFinished);
            events.outroStarted.AddListener(OutroStarted);
            events.tellStoryFinished.AddListener(OnCinematicFinished);
        }
        
        // Every time the manager is enabled, balloons left under it from before are removed.
        transformCached.DestroyAllChildren();
    }

    void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }
    
    void OnCinematicFinished()
    {
        CloseAllChildrenDialogBalloons();
    }
    
    private void OnWorkFinished(GameButton arg0)
    {
        // Only finished work on a ProductButton closes the compound balloon. Other buttons leave
        // it open.
        if (arg0 is ProductButton)
            CloseCompoundBalloon();
    }
    
    private void OnCompoundStarting(CompoundAssembler compound)
    {
        // A new compound that starts while another is active closes the old balloon and cancels
        // all of the hero's inventory reservations before the new assembler is stored.
        if (currentCompoundAssembler != null)
        {
            CloseCompoundBalloon();
            Hero.Instance.Inventory.CancelAllReservations();
        }
        
        currentCompoundAssembler = compound;
    }

    private void OnCompoundCancelled(CompoundAssembler compound)
    {
        CloseCompoundBalloon();
    }
    
    private void OnAllCompoundsCancelled()
    {
        CloseCompoundBalloon();
    }
    
    private void CloseCompoundBalloon()
    {
        if (compoundBalloon)
            compoundBalloon.CloseBalloon();
        
        currentCompoundAssembler = null;
    }

    #region GenericBalloonsCreation

    //must keep for use in menu (prefab is accessible from the scene, but not its parent)
    public static ObjectiveBallon CreateBalloonFromPrefab(ObjectiveBallon BalloonPrefab, Transform parent,Vector3 position, int fillTime = 0)
    {
        ObjectiveBallon balloon = Instantiate(BalloonPrefab, parent);
        
        balloon.gameObject.SetActive(true);
        
        balloon.transform.position = position;
        
        // A fillTime of zero or less leaves the filler image as the prefab set it.
        if(fillTime > 0)
            balloon.InitFillAnimation(fillTime);
        
        return balloon;
    }

    private void OnCompoundStart(CompoundRecipe.Step theStep)
    {
        // Relies on compoundStarting having stored currentCompoundAssembler before the first step
        // arrives.
        CompoundBalloon balloonPrefab = currentCompoundAssembler.IsCustomBarBalloon
            ? Parameters.barCompoundBalloonPrefab
            : Parameters.compoundBalloonPrefab;
        
        // The button position plus the step's shift is treated as a screen point and projected
        // into the world through PlaneProj.
        Vector3 pos = theStep.button.transform.position + theStep.balloonShift;
        
        compoundBalloon = CreateBalloonInNewCanvas(
            PlaneProj.Instance.ScreenToWorld(pos),
            balloonPrefab, true);
        
        compoundBalloon.SetForStep(theStep, true);
    }

    private void OnCompoundStep(CompoundRecipe.Step theStep)
    {
        // Assumes OnCompoundStart already created compoundBalloon for this compound.
        compoundBalloon.SetForStep(theStep, false);
        
        SFXSingletonPlayer.StaticPlay(
            ScriptableObjectSingleton<GameParameters>.Instance.compoundMergeSFX,
            ScriptableObjectSingleton<GameParameters>.Instance.compoundAMG);
    }
    
    private void OnCompoundFinished(CompoundRecipe.Step theStep)
    {
        // Without a balloon from an earlier step, it logs the problem and leaves all state
        // unchanged.
        if (compoundBalloon == null)
        {
            Debug.LogError("Trying to animate balloon for last compound step, but there was no step before");
            return;
        }
        
        compoundBalloon.SetForFinalStep(theStep);
        // Both references are dropped, so a later cancel or close no longer touches this balloon.
        compoundBalloon = null;
        currentCompoundAssembler = null;
        
        SFXSingletonPlayer.StaticPlay(
            ScriptableObjectSingleton<GameParameters>.Instance.compoundMergeSFX,
            ScriptableObjectSingleton<GameParameters>.Instance.compoundAMG);
    }

    public Vector3 CompoundBalloonPosition()
    {
        // Returns Vector3.zero when no compound balloon exists.
        return compoundBalloon ? compoundBalloon.transform.position : Vector3.zero;
    }

    public DialogBalloon CreateDialogBalloon(Vector3 worldPosition, BalloonParameters.BalloonPointer pointer,
        string textValue, DialogBalloon prefab = null)
    {
        // A null prefab falls back to the default dialog prefab. Dialog balloons are created with
        // hideInStories false.
        DialogBalloon createPrefab = prefab == null ? Parameters.dialogBalloonPrefab : prefab;

        DialogBalloon dialog = CreateBalloonInNewCanvas(worldPosition, createPrefab, false);
        dialog.SetText(textValue);
        dialog.SetPointer(pointer);

        return dialog;
    }


    /// <summary>
    /// This overload puts the balloon into the caller's canvas. That path does not assign the
    /// balloon's parentCanvas, which DialogBalloon uses for pointer placement and Flip.
    /// </summary>
    public DialogBalloon CreateDialogBalloon(Vector3 worldPosition, BalloonParameters.BalloonPointer pointer, 
        string textValue, Canvas parentCanvas, DialogBalloon prefab = null)
    {
        DialogBalloon createPrefab = prefab == null ? Parameters.dialogBalloonPrefab : prefab;

        DialogBalloon dialog = CreateBalloonInExistingCanvas(worldPosition, createPrefab, false, parentCanvas);
        dialog.SetText(textValue);
        dialog.SetPointer(pointer);

        return dialog;
    }

    public TweetBalloon CreateTweetBalloon(Vector3 worldPosition, BalloonParameters.BalloonPointer pointer,
        string textValue,TweetBalloon prefab = null )
    {
        TweetBalloon createPrefab = prefab == null ? Parameters.TweetBalloon : prefab;
        TweetBalloon tweetBalloon = CreateBalloonInNewCanvas(worldPosition, createPrefab, false);
        tweetBalloon.SetText(textValue);
        tweetBalloon.SetPointer(pointer);

        return tweetBalloon;
    }

    public PhoneBalloon CreatePhoneBalloon(Vector3 worldPosition, string textValue, PhoneBalloon.PhoneBalloonType phoneBalloonType)
    {
        PhoneBalloon.PhoneBalloonType currentPhoneBalloonType = phoneBalloonType;
        // Sender selects the send prefab. Every other type selects the receive prefab.
        PhoneBalloon prefab = currentPhoneBalloonType == PhoneBalloon.PhoneBalloonType.Sender ? Parameters.phoneBalloonSendPrefab : Parameters.phoneBalloonReceivePrefab;
        
        PhoneBalloon phoneBalloon = CreateBalloonInNewCanvas(worldPosition, prefab, false);
        phoneBalloon.SetText(textValue);
        
        return phoneBalloon;
    }

    public PhoneBalloon CreatePhoneBalloon(Vector3 worldPosition, string textValue, PhoneBalloon.PhoneBalloonType phoneBalloonType,
        Canvas parentCanvas)
    {
        PhoneBalloon.PhoneBalloonType currentPhoneBalloonType = phoneBalloonType;
        PhoneBalloon prefab = currentPhoneBalloonType == PhoneBalloon.PhoneBalloonType.Sender ? Parameters.phoneBalloonSendPrefab : Parameters.phoneBalloonReceivePrefab;
        
        PhoneBalloon phoneBalloon = CreateBalloonInExistingCanvas(worldPosition, prefab, false, parentCanvas);
        phoneBalloon.SetText(textValue);
        
        return phoneBalloon;
    }
    

    public ServiceBalloon CreateServiceBalloon(Vector3 worldPosition, Service theService, 
        ServiceBalloonType serviceBalloonType = ServiceBalloonType.Common)
    {
        // Service balloons hide during stories. The bar variant below differs only in its prefab.
        ServiceBalloon balloon =
            CreateBalloonInNewCanvas(worldPosition, Parameters.serviceBalloonPrefab, true);

        balloon.InitWithService(theService, serviceBalloonType);
        return balloon;
    }

    public ServiceBalloon CreateBarServiceBalloon(Vector3 worldPosition, Service theService,
        ServiceBalloonType serviceBalloonType = ServiceBalloonType.Common)
    {
        ServiceBalloon balloon =
            CreateBalloonInNewCanvas(worldPosition, Parameters.barBalloonPrefab, true);

        balloon.InitWithService(theService, serviceBalloonType);
        return balloon;
    }

    public StationBalloon CreateStationBalloon(Vector3 worldPosition, StationParameters stationParameters)
    {
        StationBalloon balloon =
            CreateBalloonInNewCanvas(worldPosition, Parameters.stationBalloonPrefab, true);

        balloon.InitWithStationParameters(stationParameters);
        return balloon;
    }

    public ObjectiveBallon CreateObjectiveBalloon(Vector3 worldPosition, BaseObjective objective)
    {
        // The objective's gaugeWorldZPosition becomes the z position of the new canvas.
        ObjectiveBallon balloon =
            CreateBalloonInNewCanvas(worldPosition, Parameters.objectiveBallonPrefab, true, objective.gaugeWorldZPosition);

        return balloon.InitWithObjective(objective);
    }

    public void CreateTrayHintBalloon(Vector3 pos)
    {
        // The balloon is attached to the tray's overload anchor, not to a balloon canvas.
        UI_Helper.PopUIPrefabWithAnchors<TrayHintBalloon>(Parameters.TrayHintBalloon, Tray.Instance.OverloadBalloonAnchor);
    }
    
    /// <summary>
    /// Creates a new balloon for a new balloon canvas
    /// </summary>
    private T CreateBalloonInNewCanvas<T>(Vector3 worldPosition, T ballonPrefab,
        bool hideInStories, float balloonZPosition = 0) where T : Balloon
    {
        Canvas ballonCanvas = PlaneProjHelper.AddBalloonCanvas(worldPosition, hideInStories, balloonZPosition);
        // The canvas is named after the balloon type, for example "DialogBalloonCanvas".
        ballonCanvas.name = typeof(T) + "Canvas";
        T newBalloon = UI_Helper.PopUIPrefabWithAnchors(ballonPrefab, ballonCanvas.transform);
        // Storing the canvas lets the balloon reach it later, for example for
        // DialogBalloon.ParentRect.
        newBalloon.parentCanvas = ballonCanvas;
        return newBalloon;
    }
    
    /// <summary>
    /// Creates multiple balloons for the same ballon canvas
    /// </summary>
    private T CreateBalloonInExistingCanvas<T>(Vector3 worldPosition, T ballonPrefab,
        bool hideInStories, Canvas parentCanvas) where T : Balloon
    {
        T newBalloon = UI_Helper.PopUIPrefabWithAnchors(ballonPrefab, parentCanvas.transform);
        return newBalloon;
    }

    public static void CloseAllChildrenDialogBalloons()
    {
        // Static, so it goes through the singleton instance. GetComponentsInChildren without
        // arguments returns only active dialog balloons.
        var dialogBubbles = Singleton<BalloonManager>.Instance.transformCached
            .gameObject.GetComponentsInChildren<DialogBalloon>();
        foreach (var bubble in dialogBubbles)
        { 
            bubble.Close(false);
        }
    }

    public static void ClearAllBalloons()
    {
        Singleton<BalloonManager>.Instance.transformCached.DestroyAllChildren();
    }

    private void OutroStarted(bool kek)
    {
        int count = transform.childCount;
        // The loop stops before index 0, so the first child survives. With 4 children, indexes 3,
        // 2 and 1 are destroyed.
        for (int i = count-1; i > 0; i--)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }
    #endregion
}
