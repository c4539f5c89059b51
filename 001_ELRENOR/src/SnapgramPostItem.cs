using LanriTec;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One post of the Snapgram feed: its picture under a lock while the post is locked. A tap on an
/// unlocked post zooms its picture.
/// </summary>
public class SnapgramPostItem : MonoBehaviour
{
    [SerializeField] RectTransform rect;
    [SerializeField] Image pictureImage;
    [SerializeField] GameObject lockedGroup;
    [SerializeField] Button button;
    [SerializeField] float unlockTime = 0.5f;

    PhoneSnapgram snapgram;
    bool unlocked;

    public Image PictureImage { get { return pictureImage; } }
    public bool Unlocked { get { return unlocked; } }

    void Awake()
    {
        button.onClick.AddListener(OnClick);
    }

    public void Init(SnapgramPostInfo postInfo, PhoneSnapgram snapgram, Transform parent)
    {
        this.snapgram = snapgram;
        unlocked = postInfo.Unlocked;

        rect.SetParent(parent);
        rect.localScale = Vector3.one;

        pictureImage.sprite = postInfo.Picture;
        lockedGroup.SetActive(!unlocked);
    }

    /// <summary>
    /// Shows the lock again and shrinks it away, as the phone app buttons do when they unlock.
    /// </summary>
    public void AnimateUnlocking()
    {
        lockedGroup.SetActive(true);
        lockedGroup.transform.localScale = Vector3.one;
        LeanTween.scale(lockedGroup, Vector3.zero, unlockTime).setOnComplete(() =>
        {
            lockedGroup.SetActive(false);
        });
    }

    void OnClick()
    {
        if (unlocked)
        {
            snapgram.OnItemClick(this);
        }
    }
}
