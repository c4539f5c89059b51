/*
 * Opens the objective gauge popup when enabled and closes it when disabled. The gauge is stored in
 * a static so the tutorial and work activators can reach it, which means this activator must be
 * enabled before them.
 */
using ELRENOR;
using UnityEngine;

public class ObjectiveGaugeActivator : MonoBehaviour
{
    public static ObjectiveGauge ObjectiveGauge;
    [SerializeField] private ObjectiveGauge gauge;
    public bool ShowTutorialInGauge;
    
    private void OnEnable()
    {
        if (gauge)
        {
            ObjectiveGauge = PopupManager.PopWindow<ObjectiveGauge>(gauge, false);
            ObjectiveGauge.IsEventTutorial = ShowTutorialInGauge;
            ObjectiveGauge.Init(BaseObjective.CurrentObjective);
        }
    }

    private void OnDisable()
    {
        if (ObjectiveGauge)
        {
            ObjectiveGauge.Close();
            ObjectiveGauge.IsEventTutorial = false;
        }
    }
}
