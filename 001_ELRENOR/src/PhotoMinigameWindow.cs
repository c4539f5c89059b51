/*
 * Runs a photo minigame in which the player slides the customer's picture into frame before
 * shooting. InitMiniGameWindow loads the preset and picks color and grayscale sprites by customer
 * type. It then wires two sliders and pushes the horizontal slider off center. Slider changes move
 * normalPictureRect between the configured min and max anchors and flag when a slider is near its
 * middle. The shoot button is enabled only while that flag holds for the horizontal slider.
 * Shooting plays a short flash sequence, then OnGameFinished scores hearts from the remaining time
 * and sends the customer away on failure.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using System;

public class PhotoMinigameWindow : MiniGameWindow
{
    /// <summary>
    /// Color and grayscale sprites for one customer type, indexed by the customer's MCount.
    /// </summary>
    [System.Serializable]
    public class CustomersPhotoData
    {
        public Sprite normalSprite;
        public Sprite grayScaleSprite;
    }
    public override Type PresetType { get { return typeof(PhotoMinigamePreset); } }
    [Header("Photo")]
    [SerializeField] private Animator photoUIAnimator;
    [SerializeField] private GameObject photoBlinkGo;
    [SerializeField] private GameObject photoFlashes;
    [SerializeField] private GameObject sliders;
    [SerializeField] private MinigameSlider sliderVerical;
    [SerializeField] private MinigameSlider sliderHorizontal;
    [SerializeField] private Image sliderHorizontalHighlight;
    [SerializeField] private Sprite sliderHandleDoneSprite;
    [SerializeField] private Sprite sliderHandleNormalSprite;
    [SerializeField] private Button shootButton;
    [SerializeField] private GameObject buttonShootPhotoHint;
    [SerializeField] private GameObject photoSavedGo;
    [SerializeField] private GameObject charactersGo;
    [SerializeField] private RectTransform normalPictureRect;
    [SerializeField] private Image normalPicture;
    [SerializeField] private Image grayPicture;
    [SerializeField] private float maxX;
    [SerializeField] private float minX;
    [SerializeField] private float maxY;
    [SerializeField] private float minY;
    [SerializeField] private CustomersPhotoData[] customersPhotoData;
    
    private PhotoMinigamePreset selectedGame { get; set; }

    private MinigameDifficulty difficulty;
    /// <summary>
    /// Kept so a failed game can send the same customer to the exit.
    /// </summary>
    private Customer cachedCustomer;

    /// <summary>
    /// True while the matching slider is within 0.02 of its center.
    /// </summary>
    private bool horizontalInPosition;
    private bool verticalInPosition;

    public override void InitMiniGameWindow(MiniGame owner, Customer customer)
    {
        selectedGame = this.BaseInit<PhotoMinigamePreset, PhotoMinigameState, PhotoMinigameWindow>(owner, customer);

        difficulty = selectedGame.MinigameDifficulty;
        cachedCustomer = customer;

        ShowHint();
        InitSliders();
        RandomizePosition();

        // customer.Parameters.MCount must be a valid index into customersPhotoData.
        int customerType = customer.Parameters.MCount;
        normalPicture.sprite = customersPhotoData[customerType].normalSprite;
        grayPicture.sprite = customersPhotoData[customerType].grayScaleSprite;
    }

    public override void OnOpening()
    {
        base.OnOpening();

        // Photo effects has to be render over all UI.
        photoBlinkGo.transform.SetParent(transform);
        photoBlinkGo.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Each slider starts at the picture's current position, converted to 0..1, before its change
    /// handler is attached.
    /// </summary>
    private void InitSliders()
    {
        sliderHorizontal.Initialize(null);
        sliderHorizontal.SetProgress(GetHorizontalPictureVal());
        sliderHorizontal.OnProgressChange += OnHorizontalSliderValueChanged;

        sliderVerical.Initialize(null);
        sliderVerical.SetProgress(GetVericalalPictureVal());
        sliderVerical.OnProgressChange += OnVerticalSliderValueChanged;
    }

    //--------------------
    //---MINIGAME LOGIC---
    //--------------------

    private void OnHorizontalSliderValueChanged(float val)
    {
        // Strictly within 0.02 of center, so progress between 0.48 and 0.52 counts as aligned.
        horizontalInPosition = Mathf.Abs(val - 0.5f) < 0.02f;
        sliderHorizontal.SetHandleSprite(horizontalInPosition ? sliderHandleDoneSprite : sliderHandleNormalSprite);
        if(sliderHorizontalHighlight)
            sliderHorizontalHighlight.enabled = horizontalInPosition;

        SetHorizontalPictureVal(val);
        CheckPictureAlignement();
    }

    private void OnVerticalSliderValueChanged(float val)
    {
        verticalInPosition = Mathf.Abs(val - 0.5f) < 0.02f;
        sliderVerical.SetHandleSprite(verticalInPosition ? sliderHandleDoneSprite : sliderHandleNormalSprite);

        SetVerticalPictureVal(val);
        CheckPictureAlignement();
    }

    private void RandomizePosition()
    {
        // Pushes the horizontal slider 0.2 to 0.5 to one side of center at random, so it starts in
        // 0..0.3 or 0.7..1; a side of -1 and an offset of 0.3 give 0.2.
        sliderHorizontal.SetProgress(0.5f + (UnityEngine.Random.Range(0,2) == 0 ? 1 : -1 ) * UnityEngine.Random.Range(0.2f,0.5f) );
    }

    /// <summary>
    /// Inverse of SetHorizontalPictureVal, so it needs maxX to differ from minX; with minX -100 and
    /// maxX 100, x 50 gives 0.75.
    /// </summary>
    private float GetHorizontalPictureVal()
    {
        return (normalPictureRect.anchoredPosition.x - minX)/(maxX-  minX);
    }

    private float GetVericalalPictureVal()
    {
        return (normalPictureRect.anchoredPosition.y - minY) / (maxY - minY);
    }

    private void SetHorizontalPictureVal(float val)
    {
        // Only x changes; y is kept.
        normalPictureRect.anchoredPosition = new Vector2( minX +  val * (maxX - minX), normalPictureRect.anchoredPosition.y);
    }

    private void SetVerticalPictureVal(float val)
    {
        normalPictureRect.anchoredPosition = new Vector2(normalPictureRect.anchoredPosition.x ,  minY +  val * (maxY - minY));
    }   

    private void CheckPictureAlignement()
    {
        // Only horizontal alignment gates shooting; verticalInPosition only switches the vertical
        // handle sprite.
        bool inPosition = horizontalInPosition;
        buttonShootPhotoHint.SetActive(inPosition);
        shootButton.interactable = inPosition;
    }

    public void OnButtonShootClicked()
    { 
        // Clears the click listeners added in code before the photo sequence starts.
        shootButton.onClick.RemoveAllListeners();
        buttonShootPhotoHint.SetActive(false);
        StartCoroutine(TakePhotoCoroutine());
    }

    /// <summary>
    /// About 0.8 seconds of feedback: a flash, then hiding the button and sliders and showing the
    /// saved photo, before scoring.
    /// </summary>
    private IEnumerator TakePhotoCoroutine()
    {
        StopUpdate();

        yield return new WaitForSeconds(.2f);

        photoBlinkGo.SetActive(true);

        yield return new WaitForSeconds(.2f);

        photoBlinkGo.SetActive(false);
        shootButton.gameObject.SetActive(false);
        sliders.SetActive(false);

        photoSavedGo.SetActive(true);

        yield return new WaitForSeconds(.4f);

        OnGameFinished();
    }

    public override void OnGameFinished()
    {
        stopUpdate = true;

           // A heart counts for each threshold in heartsTimes below timeLeft; the cheat flag
           // grants every heart. The count selects scoreForHeart[hearts - 1].
           var hearts =  MiniGameWindow.cheatMinigameSuccess ? heartsTimes.Length : heartsTimes.Count(aHeartTime => aHeartTime < timeLeft);
        int score = 0;

        if (hearts > 0)
        {
            if (selectedGame.scoreForHeart.Count <= 0)
            {
                Debug.LogErrorFormat("Score for heart are not assigned in minigamePreset {0}", selectedGame);
                // Returns without setting the score, closing the window or raising the finish
                // event.
                return;
            }

            score = selectedGame.scoreForHeart[hearts - 1];
            owner.SucceedEventScore = hearts;
            ELRENOR.GameEventSystem.Events.miniGameSuccess.Invoke(hearts);
        }
        else
        {
            // Reports failure with the owner's previous FinalScore, before it is overwritten with
            // 0 below.
            OnGameFailed(owner.FinalScore);
            owner.SucceedEventScore = 0;
            if (cachedCustomer != null)
                cachedCustomer.MoveToExit(false);
        }

        owner.FinalScore = score;

        Close();

        ELRENOR.GameEventSystem.Events.miniGameFinished.Invoke(owner);
    }
}
