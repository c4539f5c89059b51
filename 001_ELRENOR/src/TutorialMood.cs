/*
 * Tutorial version of a customer mood that starts from serialized heart counts with no customer
 * attached. IncreaseMood adds one full heart at a time. Checkout fades the empty hearts and then
 * pops each heart toward the score, pausing between pops.
 */
using System.Collections;
using UnityEngine;
using ELRENOR;

public class TutorialMood : CustomerMood
{
    [SerializeField] int tutorialMaxHearts;
    [SerializeField] int startHearts;

    private void OnEnable()
    {
        InitWithHeartsAndCustomer(startHearts, tutorialMaxHearts, null);
    }

    public void IncreaseMood()
    {
        fullHearts++;
    }

    public void Checkout()
    {
        StartCoroutine(CheckoutCoroutine());
    }

    /// <summary>
    /// The heart count is read once at the start. Every pop starts from the same position, the
    /// balloon anchor plus the first heart's offset mapped onto the VFX canvas, and raises the
    /// tutorial event before waiting oneHeartCheckoutDuration milliseconds.
    /// </summary>
    IEnumerator CheckoutCoroutine()
    {
        int heartsToPop = GetTotalHearts();
        CustomerMoodUI moodUI = GetComponent<CustomerMoodUI>();
        moodUI.FadeEmptyHearts();
        
        for (int i = 0; i < heartsToPop; i++)
        {
            Singleton<VFXManager>.Instance.PopHeartFromPositionToScore(false,  Singleton<PlaneProj>.Instance.WorldToRect(GetComponent<Character>().GetBalloonAnchorPosition() + moodUI.FirstHeartPosition() , Singleton<VFXManager>.Instance.heartsVFXCanvas));
            GameEventSystem.Events.tutorialCheckoutHeartPop.Invoke();
            yield return new WaitForMilliseconds(ScriptableObjectSingleton<GameParameters>.Instance.oneHeartCheckoutDuration);
        }
    }
}
