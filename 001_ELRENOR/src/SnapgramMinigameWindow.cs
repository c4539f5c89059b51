/*
 * Runs the picture puzzle made of sliding strips. Init copies the edited picture into a new
 * texture and creates one SnapgramPictureRow per division, each assigned one target strip. Rows
 * call back on every click and after every slide. The first click closes the hint. Once every row
 * shows its target strip, all row buttons are locked and the upload button appears. Upload plays
 * the finishing sequence, then OnGameFinished counts hearts, sets the score and notifies the owner
 * and the event system.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SnapgramMinigameWindow : MiniGameWindow
{
    [SerializeField] private Image finishedImage;
    [SerializeField] private CanvasGroup imageGroup;
    [SerializeField] private CanvasGroup editedGroup;
    [SerializeField] private Animator uploadingPictureAnimator;
    [SerializeField] private VerticalLayoutGroup pictureRowsContainer;
    [SerializeField] private SnapgramPictureRow pictureRowPrefab;
    [SerializeField] private RectTransform buttonParent;
    [SerializeField] private GameObject buttonUpload;
    public RectTransform ButtonParent => buttonParent;
    
    private SnapgramMinigamePreset selectedGame { get; set; }
    public override Type PresetType => typeof(SnapgramMinigamePreset);
    
    private List<SnapgramPictureRow> pictureRows = new List<SnapgramPictureRow>();
    /// <summary>
    /// Set on the first row click so the hint-close event is sent only once.
    /// </summary>
    private bool firstTouch;
    
    public override void InitMiniGameWindow(MiniGame owner, Customer customer)
    {
        selectedGame = BaseInit<SnapgramMinigamePreset, SnapgramState, SnapgramMinigameWindow>(owner, customer);
        Init();
    }
    
    public void Init()
    {
        finishedImage.sprite = selectedGame.EditedPicture;
        ShowHint();
        Texture2D texture = TextureFromSprite(selectedGame.EditedPicture);
      //created listed to the end
      for (int i = selectedGame.Divisions -1; i >= 0; i--)
        {
            // Each row is as wide as the container and one Divisions-th of its height.
            SnapgramPictureRow row = Instantiate(pictureRowPrefab, (pictureRowsContainer.GetComponent<RectTransform>()));
            row.Init(this, texture, selectedGame.Divisions, pictureRowsContainer.GetComponent<RectTransform>().rect.width, pictureRowsContainer.GetComponent<RectTransform>().rect.height / selectedGame.Divisions, i);
            pictureRows.Add(row);
        }
    }

    public void OnButtonRowClcik()
    {
        
        if (!firstTouch)
        {
           
            GameEventSystem.Events.closeMinigameHint.Invoke();
            firstTouch = true;
        }
    }

    /// <summary>
    /// Called after each finished slide. Locking the buttons here overrides the row re-enabling
    /// them just before.
    /// </summary>
    public void OnRowMove()
    {
        if (AreAllRowsAligned())
        {
            foreach (var row in pictureRows)
            {
                row.SetButtonsInteractable(false);
            }
            buttonUpload.SetActive(true);
        }
    }

    /// <summary>
    /// Returns true when there are no rows.
    /// </summary>
    private bool AreAllRowsAligned()
    {
        foreach (var row in pictureRows)
        {
            if (row.IsAligned == false)
            {
                return false;
            }
        }
        return true;
    }
    public void OnButtonUpload()
    {
        buttonUpload.SetActive(false);
        // Hiding the button first means the finishing coroutine can be started only once.
        StartCoroutine(ImageFinishCoroutine());
    }

    IEnumerator ImageFinishCoroutine()
    {
        StopUpdate();
        imageGroup.gameObject.SetActive(false);
        editedGroup.gameObject.SetActive(true);
        LeanTween.alphaCanvas(editedGroup, 1, 0.5f);
        // The edited group fades in over 0.5 s. The upload animation starts 0.4 s in, and the game
        // finishes 2 s after that.
        yield return new WaitForSeconds(0.4f);
        uploadingPictureAnimator.enabled = true;
        yield return new WaitForSeconds(2);
        OnGameFinished();
    }
    
    /// <summary>
    /// Copies the sprite's pixels into a new texture. GetPixels needs the sprite's source texture
    /// to be readable.
    /// </summary>
    public static Texture2D TextureFromSprite(Sprite sprite)
    {
        Texture2D newText = new Texture2D((int)sprite.rect.width,(int)sprite.rect.height);
        Color[] newColors = sprite.texture.GetPixels((int)sprite.textureRect.x,
            (int)sprite.textureRect.y,
            (int)sprite.textureRect.width,
            (int)sprite.textureRect.height );
        newText.SetPixels(newColors);
        newText.Apply();
        return newText;
    }
    
    public override void OnGameFinished()
    {
        stopUpdate = true;
        // Cheating awards every heart. Otherwise the count is the number of heart times below
        // timeLeft. For example, times {10,20,30} with 25 left gives 2.
        int result = cheatMinigameSuccess ? heartsTimes.Length : heartsTimes.Count(aHeartTime => aHeartTime < timeLeft);
        int finalScore = 0;

        if (result > 0)
        {
            // With no scores set, this logs and returns without closing the window or sending the
            // finish event, and stopUpdate stays true.
            if (selectedGame.scoreForHeart.Count <= 0)
            {
                Debug.LogErrorFormat("Score for heart are not assigned in minigamePreset {0}", selectedGame);
                return;
            }
            // Uses result-1 as the index, so scoreForHeart needs at least as many entries as there
            // are hearts.
            finalScore = selectedGame.scoreForHeart[result - 1];
            owner.SucceedEventScore = result;
            GameEventSystem.Events.miniGameSuccess.Invoke(result);
            GameEventSystem.Events.snapgramEditedAchievement.Invoke();
            GameEventSystem.Events.OnSnapgramPostUnlocked.Invoke(Singleton<LevelScheduler>.Instance.CurrentLevel);
        }
        else
        {
            // OnGameFailed receives the owner's current FinalScore, before that score is
            // overwritten with 0 below.
            OnGameFailed(owner.FinalScore);
            owner.SucceedEventScore = 0;
        }

        owner.FinalScore = finalScore;
        Close();
        GameEventSystem.Events.miniGameFinished.Invoke(owner);
    }
}
