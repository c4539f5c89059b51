/*
 * Shows the shared gauge's tutorial balloon and pauses the cinematic director.
 */
using UnityEngine;

public class ObjectiveGaugeTutorialActivator : MonoBehaviour
{
   private void OnEnable()
   {
      ObjectiveGaugeActivator.ObjectiveGauge.UiTutorialBalloon.Init();
      CineDirectorController.Instance.Director.Pause();
   }
}
