/*
 * Photo station. The bluetooth icon blinks when the hero arrives. When work here finishes with an
 * occupant, it raises photoShootCompleted, which DesktopPCStation uses to start its upload fill,
 * then blinks again and emits particles between the two points.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class PhotoCorner : Station {
    
    [SerializeField] float effectSpeed;
    [SerializeField] Image bluetooth;
    [SerializeField] Transform particlesPoint, particlesPoint2;

    protected override void OnEnable() {
        using (GameEventSystem.Context(this)) {
            var events = GameEventSystem.Events;
            events.heroArrivedAtDestination.AddListener(OnHeroArrivedAtDestination);
            events.workFinished.AddListener(OnWorkFinished);
        }


        base.OnEnable();
    }

    void OnHeroArrivedAtDestination(ICharacterDestination destination) {
        var button = destination as GameButton;

        if (button == this) {
            StaticLeanTweenUIBlinker.Effect(bluetooth.rectTransform, effectSpeed, 1);
        }
    }

    void OnWorkFinished(GameButton button) {
        if (button != this) return;
        // Without an occupant no shoot is reported, so the PC station gets no notification.
        if (GetOccupant() == null) return;

        GameEventSystem.Events.photoShootCompleted.Invoke();
        
        StaticLeanTweenUIBlinker.Effect(bluetooth.rectTransform, effectSpeed, 1);

        CustomInvoke.InvokeRepeating(this, Particles, null, 0.15f, 1f);
    }

    void Particles() {
        Singleton<VFXManager>.Instance.PhotoParticles(particlesPoint2.position, particlesPoint.position);
    }

    /// <summary>
    /// Plays the same blink and particles without raising the completion event.
    /// </summary>
    public void ShowEffectFromTutorial() {
        StaticLeanTweenUIBlinker.Effect(bluetooth.rectTransform, effectSpeed, 1);
        CustomInvoke.InvokeRepeating(this, Particles, null, 0.15f, 1f);
    }
}
