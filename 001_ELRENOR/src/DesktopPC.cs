/*
 * A desk computer button that, when clicked while blocked, passes the click to the service balloon
 * of whoever occupies the linked station, or records a fake hero mistake with an error blink if
 * the station is empty. OnEnable subscribes to the shift start and sets blocked. SetBalloon spawns
 * the default or twinkle balloon prefab at the balloon anchor, and closing the balloon sets
 * blocked again.
 */
using UnityEngine;
using ELRENOR;


public class DesktopPC : ProductButton
{
    protected enum BalloonType
    {
        DefaultSMC,
        TwinkleMessage
    }

    [SerializeField] private int popupAppearanceDelay;
    [SerializeField] private ObjectiveBallon balloonPrefab;
    [SerializeField] private ObjectiveBallon twinklePrefab;
    [SerializeField] private Transform canvas;
    [SerializeField] private DesktopPCStation station;

    [AnchorRef(iconName = "balloon")]
    [SerializeField]
    public AnchorReference balloonPoint;
    [AnchorRef(iconName = "Smc gauge")]
    [SerializeField]
    public AnchorReference gaugePoint;

    private bool blocked;
    private ObjectiveBallon balloon;
    private BalloonType type;

    /// <summary>
    /// Added to the canvas z when a balloon is placed, so a canvas at z 0 puts the balloon at z
    /// -10.
    /// </summary>
    private float zFix = -10f;


    protected override void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            EventHolder events = GameEventSystem.Events;

            events.startOfShift.AddListener(StartOfShift);
        }

        blocked = true;
        base.OnEnable();
    }

    private void StartOfShift(LevelComposition obj)
    {
    }

    protected void SetBalloon(bool open, int fillTime = 0, BalloonType type = BalloonType.DefaultSMC)
    {
        if (open)
        {
            ObjectiveBallon prefab = type == BalloonType.DefaultSMC ? balloonPrefab : twinklePrefab;

            // Each open creates a new instance and overwrites the field, so closing reaches only
            // the latest balloon.
            balloon = Instantiate(prefab, canvas);
            balloon.gameObject.SetActive(true);
            balloon.transform.position = new Vector3(balloonPoint.WorldPosition.x, balloonPoint.WorldPosition.y, canvas.transform.position.z + zFix);
            balloon.InitFillAnimation(fillTime);
        }
        else
        {
            balloon.Close(false);
            blocked = true;
        }
    }

    public override void OnClicked()
    {
        if (blocked)
        {
            if (station.GetOccupant() != null)
            {
                // The cast result is used directly, so the occupant's balloon must be a
                // ServiceBalloon here.
                ServiceBalloon b = station.occupant.Character.GetBalloon() as ServiceBalloon;
                b.OnClicked();
            }
            else
            {
                Hero.Instance.FakeMistake();
                ErrorBlink();
            }
        }
    }
}
