/*
 * A clock balloon that each frame fills the image and turns the pointer by the fraction of
 * LevelScheduler.levelTime between StartTime and EndTime, so 30 of a 0 to 120 span gives a quarter
 * fill at -90 degrees. At EndTime it destroys its parent; when the outro starts it destroys
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;
using ELRENOR;

public class WorkClock_UI : ELRENORMono
{
    [SerializeField]
    private Image filledImage;
    [SerializeField]
    private GameObject clockPointer;

    [HideInInspector]
    public int StartTime, EndTime;

    private void OnEnable()
    {
        using(GameEventSystem.Context(this))
        {
            EventHolder events = GameEventSystem.Events;
            events.outroStarted.AddListener(HideBalloon);
        }
    }

    private void Update()
    {
        if(LevelScheduler.levelTime >= EndTime)
        {
            Destroy(gameObject.transform.parent.gameObject);
            return;
        }
        float fillAmount = Mathf.InverseLerp(StartTime, EndTime, LevelScheduler.levelTime);

        filledImage.fillAmount = fillAmount;
        clockPointer.transform.eulerAngles = new Vector3(0f, 0f, -360f * fillAmount);
    }

    private void HideBalloon(bool started)
    {
        Destroy(gameObject);
    }
}
