/*
 * One strip of the puzzle, working as a carousel of picture chunks. Init shuffles the strip
 * indices, makes one RawImage per index showing that horizontal slice of the texture, keeps only
 * the current chunk visible, and moves the button pair under the window's ButtonParent. The left
 * and right buttons slide the current chunk out and the next one in, wrapping around at the ends,
 * and report to the window once the slide ends. IsAligned is true when the visible chunk shows the
 * target strip.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class SnapgramPictureRow : MonoBehaviour
{
    [SerializeField] private RawImage pictureChunk;
    [SerializeField] private RectTransform pictureChunksContainer;
    [SerializeField] private RectTransform buttonsParent;
    [SerializeField] private Button leftButton;
    [SerializeField] private Button rightButton;

    private Texture2D _texture;
    private int _divisions;
    private float _width;
    private float _height;
    private int _targetIndex;
    private int _currentIndex;

    private List<RectTransform> _pictureChunks;
    /// <summary>
    /// Entry k is the texture strip shown by chunk k.
    /// </summary>
    private List<int> _indexList;
    private SnapgramMinigameWindow _minigame;
    private RectTransform _currentChunk;
    private RectTransform _nextChunk;

    public bool IsAligned => _indexList[_currentIndex] == _targetIndex;
    
    public List<int> IndexList => _indexList;
    
    public void Init(SnapgramMinigameWindow minigame, Texture2D pictureTexture, int divisions, float width, float height, int targetIndex)
    {
        _minigame = minigame;
        _texture = pictureTexture;
        _divisions = divisions;
        _width = width;
        _height = height;
        _targetIndex = targetIndex;
        _currentIndex = 0;

        GetComponent<RectTransform>().sizeDelta = new Vector2(_width, _height);
        InitChunks();
        // The buttons leave the row's hierarchy and are laid out under the window's button parent
        // instead.
        buttonsParent.transform.SetParent(_minigame.ButtonParent);
        leftButton.onClick.AddListener(OnButtonLeft);
        rightButton.onClick.AddListener(OnButtonRight);
    }

    private void InitChunks()
    {
        _indexList = new List<int>(_divisions);
        for (int i = 0; i < _divisions; i++)
        {
            _indexList.Add(i);
        }
        _indexList = _indexList.OrderBy(x => Random.value).ToList();
        // Moves the target strip out of the first slot so the row does not start solved. For
        // example, [2,0,3,1] with target 2 becomes [1,0,3,2]. With a single division the swap
        // changes nothing.
        if (_indexList[0] == _targetIndex)
        {
            _indexList[0] = _indexList[_indexList.Count - 1];
            _indexList[_indexList.Count - 1] = _targetIndex;
        }

        float dataPart = 1f / _divisions;
        
        _pictureChunks = new List<RectTransform>(_divisions);
        // The existing pictureChunk becomes chunk 0 and stays visible. All copies start inactive.
        pictureChunk.GetComponent<RectTransform>().sizeDelta = new Vector2(_width, _height);
        pictureChunk.texture = _texture;
        // Selects the horizontal strip by its V offset. With 4 divisions, index 1 covers V from
        // 0.25 to 0.5.
        pictureChunk.uvRect = new Rect(0, _indexList[0] * dataPart, 1, dataPart);
        _pictureChunks.Add(pictureChunk.GetComponent<RectTransform>());
        
        for (int i = 1; i < _divisions; i++)
        {
            RawImage image = Instantiate(pictureChunk, pictureChunksContainer);
            image.GetComponent<RectTransform>().sizeDelta = new Vector2(_width, _height);
            image.texture = _texture;
            image.uvRect = new Rect(0, _indexList[i] * dataPart, 1, dataPart);
            _pictureChunks.Add(image.GetComponent<RectTransform>());
            image.gameObject.SetActive(false);
        }

        _currentChunk = _pictureChunks[_currentIndex];
    }

    /// <summary>
    /// The current chunk slides out to the left while the next one, at index+1 wrapping to 0,
    /// enters from the right. The buttons stay off for the 0.2 s tween so two slides cannot
    /// overlap.
    /// </summary>
    private void OnButtonLeft()
    {
        _minigame.OnButtonRowClcik();
        SetButtonsInteractable(false);
        LeanTween.moveX(_currentChunk, -_width, 0.2f);
        if (++_currentIndex == _divisions)
        {
            _currentIndex = 0;
        }
        _nextChunk = _pictureChunks[_currentIndex];
        _nextChunk.anchoredPosition = new Vector2(_width, 0);
        _nextChunk.gameObject.SetActive(true);
        LeanTween.moveX(_nextChunk, 0, 0.2f).setOnComplete(() =>
        {
            _currentChunk.gameObject.SetActive(false);
            _currentChunk = _nextChunk;
            // Buttons are re-enabled before OnRowMove, so the window's lock after the final
            // alignment takes effect.
            SetButtonsInteractable(true);
            _minigame.OnRowMove();
        });
    }

    /// <summary>
    /// Mirror of OnButtonLeft: the chunk leaves to the right and index-1, wrapping to the last
    /// index, enters from the left.
    /// </summary>
    private void OnButtonRight()
    {
        _minigame.OnButtonRowClcik();
        SetButtonsInteractable(false);
        LeanTween.moveX(_currentChunk, _width, 0.2f);
        if (--_currentIndex < 0)
        {
            _currentIndex = _divisions - 1;
        }
        _nextChunk = _pictureChunks[_currentIndex];
        _nextChunk.anchoredPosition = new Vector2(-_width, 0);
        _nextChunk.gameObject.SetActive(true);
        LeanTween.moveX(_nextChunk, 0, 0.2f).setOnComplete(() =>
        {
            _currentChunk.gameObject.SetActive(false);
            _currentChunk = _nextChunk;
            SetButtonsInteractable(true);
            _minigame.OnRowMove();
        });
    }

    public void SetButtonsInteractable(bool val)
    {
        leftButton.interactable = val;
        rightButton.interactable = val;
    }
}
