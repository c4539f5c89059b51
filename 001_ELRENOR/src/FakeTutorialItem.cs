/*
 * Dims the item to half alpha, scales it to ScaleTo and asks the FakeTutorialTray singleton to fly
 * it to slot IndexFlyTo; the tray's Arrived makes it opaque white when it lands.
 */
using DG.Tweening;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class FakeTutorialItem : MonoBehaviour
{
    

    [SerializeField]
    private Image image;

    public RectTransform Rect;
    public int IndexFlyTo;
    public float ScaleTo = 1;


    // Start is called before the first frame update
    void Start()
    {
        Singleton<FakeTutorialTray>.Instance.FlyToTray(this);
        Rect.localScale = new Vector3(ScaleTo, ScaleTo, ScaleTo);
        SetColor(new Color(1, 1, 1, 0.5f));
    }

    public void SetColor(Color color)
    {
        image.color = color;
    }
}
