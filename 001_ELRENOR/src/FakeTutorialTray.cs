/*
 * Flies tutorial items to the fake slot rectangles that Tray.Init adds to Slots. On arrival it
 * gives the item the tray's Scale and an opaque white tint. Scale and fakeItem are shared fields,
 * so each flight's completion callback sets them again before it calls Arrived.
 */
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;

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
        // A ScaleTo of zero or less keeps the previous Scale, which is 0.8 by default.
        if (item.ScaleTo > 0)
        {
            Scale = item.ScaleTo;
        }

        // Each flight keeps its own item and scale, so if two flights overlap, Arrived updates
        // each item when it lands.
        fakeItem = item;
        float scale = Scale;
        AutoSingleton<MoveTransformWithCMR>.Instance.MoveTransform(item.Rect, item.Rect.position, Slots[item.IndexFlyTo].position, ScriptableObjectSingleton<GameParameters>.Instance.lootToTrayTravelDuration, 2, () => { fakeItem = item; Scale = scale; Arrived(); });
        
    }

    public void Arrived()
    {
        fakeItem.Rect.localScale = new Vector3(Scale, Scale, Scale);
        fakeItem.SetColor(Color.white);
    }

}
