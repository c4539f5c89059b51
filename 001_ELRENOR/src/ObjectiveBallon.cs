/*
 * Balloon for an objective: it plays a sound when enabled, sends clicks as objectiveClicked with
 * its objective, and can drain a filler image over a span of level time.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveBallon : Balloon
{
    //------------------VARIABLES-------------------
    private BaseObjective objective;

    [SerializeField] private Image fillerImage;

    private bool blockFill;
    private int serviceEndTime;
    private int fillTIme;

    //------------------GENERIC METHODS-------------------

    void OnEnable()
    {
        SFXSingletonPlayer.StaticPlay(
            ScriptableObjectSingleton<GameParameters>.Instance.ObjectiveBalloonAppearSFX,
            ScriptableObjectSingleton<GameParameters>.Instance.customerAMG);
    }
    
    public ObjectiveBallon InitWithObjective(BaseObjective ob)
    {
        this.objective = ob;
        return this;
    }

    public override void ChangeBalloonDisplayedSprite(Sprite newSprite)
    {
        // must have nothing
    }

    public void OnClic()
    { 
        GameEventSystem.Events.objectiveClicked.Invoke(objective);
    }

    public void InitFillAnimation(int time)
    {
        fillerImage.fillAmount = 1;
        serviceEndTime = LevelScheduler.levelTime + time;
        blockFill = false;
        fillTIme = time;
    }

    public void FreezeImageFill()
    {
        // Holds the current fill until InitFillAnimation is called again.
        blockFill = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (fillerImage == null || blockFill)
        {
            return;
        }
 
        if (LevelScheduler.levelTime < serviceEndTime)
        {
            // Remaining fraction: with time 10 started at levelTime 100, levelTime 104 gives (110
            // - 104) / 10 = 0.6. Once levelTime reaches the end time, updates stop and the last
            // value stays.
            float currentFActor = (float)(serviceEndTime - LevelScheduler.levelTime) / fillTIme;
            fillerImage.fillAmount = currentFActor;
        }

    }
}
