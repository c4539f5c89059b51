/*
 * Declares [Serializable] closed subclasses of GameEvent<T>, one per payload type, so each event
 * can be named and serialized as a field. GameEventWithChild also forwards every Invoke(T) to a
 * parameterless child event.
 */
using System;
using ELRENOR;
using UnityEngine.Events;

[Serializable]
public class GameButtonEvent : GameEvent<GameButton> {}

[Serializable]
public class FindTheMouseGameEvent : GameEvent<FindTheMouseGame> {}

[Serializable]
public class ItemButtonEvent : GameEvent<ItemButton> {}

[Serializable]
public class ObjectiveEvent : GameEvent<BaseObjective> {}

[Serializable]
public class DeliveryEvent : GameEvent<Delivery> {}

[Serializable]
public class FeedbackMessageEvent : GameEvent<FeedbackSimpleText> {}

[Serializable]
public class VFXEvent : GameEvent<VFXPosition> {}

[Serializable]
public class ServiceEvent : GameEvent<Service> {}

[Serializable]
public class StickerGroupEvent : GameEvent<StickerGroup> {}

[Serializable]
public class StickerDataEvent : GameEvent<StickerData> {}

[Serializable]
public class AchievementEvent : GameEvent<Achievements.AchievementDefinition> {}

[Serializable]
public class UpgradableEvent : GameEvent<IUpgradable> {}

[Serializable]
public class QualityEvent : GameEvent<PerformanceManager.Quality> {}

[Serializable]
public class InAppEvent : GameEvent<obrario.InAppPurchaseEvent> {}

public class GameEventWithChild<T> : GameEvent<T>
{
    private GameEvent child;

    public GameEventWithChild(GameEvent child)
    {
        this.child = child;
    }

    /// <summary>
    /// Runs this event's own listeners with p first, then fires the child with no argument. The
    /// child comes only from the constructor and isn't null-checked, so it must be set.
    /// </summary>
    public void Invoke(T p)
    {
        base.Invoke(p);
        child.Invoke();
    }
}
