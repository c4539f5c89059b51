/*
 * Applies TestBonus to FakeBuyableObject on every start-of-shift event. The listener is added in
 * Start inside GameEventSystem.Context(this).
 */
using ELRENOR;
using UnityEngine;

public class BonusDebugger : MonoBehaviour
{
    public Bonus TestBonus;
    
    public BuyableObject FakeBuyableObject;
    private void Start()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.startOfShift.AddListener(ApplyBonus);
        }
    }

    private void ApplyBonus(LevelComposition lc)
    {
        TestBonus.ApplyToUpgradable(FakeBuyableObject);
    }
}
