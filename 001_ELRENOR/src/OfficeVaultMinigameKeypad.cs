/*
 * One numbered pad of the vault minigame. Init stores the digit and the attention pulse's starting
 * speed. Each heart loss switches an unsolved pad from the normal glow to a faster attention glow,
 * while OnCorrect stops both glows, shows the correct sprite and makes later heart losses ignored.
 * The static AlertGlow and GlowSpeed are shared by all pads and read by the window's beep loop.
 */
using DG.Tweening;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OfficeVaultMinigameKeypad : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;
    [SerializeField]
    private Image padImage;
    [SerializeField]
    private Sprite correctSprite;
    [SerializeField]
    private ColorPulse normalGlow;
    [SerializeField]
    private ColorPulse attentionGlow;

    /// <summary>
    /// Reset to false by every pad's OnEnable; once true, the window beeps every second with the
    /// red sound instead of every 1.5 seconds.
    /// </summary>
    public static bool AlertGlow;
    public static float GlowSpeed;
    
    public ColorPulse AttentionGlow => attentionGlow;

    private float attentionInitialSpeed;

    private int number;
    private bool correct;

    private void OnEnable()
    {
        using (GameEventSystem.Context(this)) { 
        GameEventSystem.Events.miniGameHeartDepleted.AddListener(OnHeartLoss);

        }



        AlertGlow = false;
        GlowSpeed = normalGlow.Speed;
    }

    public void SetSprite(Sprite sprite)
    {
        padImage.sprite = sprite;
    }

    public int GetPadNumber()
    {
        return number;
    }

    public void OnCorrect()
    {
        normalGlow.StopPulse(false);
        attentionGlow.StopPulse(false);
       
        padImage.sprite = correctSprite;

        correct = true;
    }

    public void Init(int code)
    {
        text.text = code.ToString();
        number = code;

        attentionInitialSpeed = AttentionGlow.Speed;

    }

    private void OnHeartLoss(int heartsRemaining)
    {
        if (correct)
        {
            return;
        }

        normalGlow.StopPulse(false);

        AttentionGlow.StartPulse();

        // Two or more hearts left give 1× the initial speed, one heart gives 2× and none gives 3×,
        // so an initial speed of 2 with one heart left pulses at 4. Before Init runs, the initial
        // speed is 0.
        AttentionGlow.Speed = (3 - Mathf.Clamp(heartsRemaining, 0, 2)) * attentionInitialSpeed;

        GlowSpeed = AttentionGlow.Speed;

        AlertGlow = true;

    }

}
