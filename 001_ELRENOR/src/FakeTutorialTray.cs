using System.Collections.Generic;
using UnityEngine;
using ELRENOR;

/// <summary>
/// A tutorial copy of the tray whose slots are filled by Tray.Init, one slot per inventory slot.
/// </summary>
public class FakeTutorialTray : Singleton<FakeTutorialTray>
{
    FakeTutorialItem fakeItem;
    internal List<RectTransform> Slots = new List<RectTransform>();
    public float Scale = 0.8f;

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public void FlyToTray(FakeTutorialItem item)
    {
        // A ScaleTo of zero or less keeps the previous Scale, so an item cannot shrink to nothing
        // when it lands.
        if (item.ScaleTo > 0)
        {
            Scale = item.ScaleTo;
        }

        // Only the last item is kept, so if two flights overlap, Arrived updates only the newest
        // one.
        fakeItem = item;
        AutoSingleton<MoveTransformWithCMR>.Instance.MoveTransform(item.Rect, item.Rect.position, Slots[item.IndexFlyTo].position, ScriptableObjectSingleton<GameParameters>.Instance.lootToTrayTravelDuration, 2, Arrived);
        
    }

    public void Arrived()
    {
        fakeItem.Rect.localScale = new Vector3(Scale, Scale, Scale);
        fakeItem.SetColor(Color.white);
    }

}
