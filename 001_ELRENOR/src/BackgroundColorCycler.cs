/*
 * Cross-fades the listed Images through a list of colors in an endless loop, all images sharing
 * one color. SetColors stops any running fade, stores the list and starts a coroutine that lerps
 * from the on-screen color to the next entry, advances the index and repeats, wrapping at the end.
 * The first transition takes newColorCrossFadeTime seconds; with insta it snaps to the first color
 * and every transition takes colorsCrossFadeTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundColorCycler : MonoBehaviour
{
    [SerializeField] private List<Image> images;
    [SerializeField] private Color defaultColor;

    [SerializeField] private float colorsCrossFadeTime = 5f;
    [SerializeField] private float newColorCrossFadeTime = 2f;

    private List<Color> colors;
    private int currentColorIndex = 0;

    public Color CurrentColor
    {
        get
        {
            // Reading the first image is enough because SetColor gives all images the same color;
            // with no images it reports defaultColor.
            return images.Count > 0 ? images[0].color : defaultColor;
        }
    }

    private void Start()
    {
        SetColor(defaultColor);
    }

    public void SetColors(List<Color> newColors, bool insta = false)
    {
        StopAllCoroutines();

        colors = newColors;
        // Speed is the fraction of a fade done per second: a time of 2 gives 0.5, so t reaches 1
        // after about 2 seconds.
        float speed = 1f / newColorCrossFadeTime;

        if (insta)
        {
            currentColorIndex = 0;
            SetColor(colors[currentColorIndex]);
            speed = 1f / colorsCrossFadeTime;
        }

        StartCoroutine(ColorsCrossFadeCoroutine(speed));
    }

    IEnumerator ColorsCrossFadeCoroutine(float speed)
    {
        while (true)
        {
            int nextColorIndex = (currentColorIndex + 1 < colors.Count) ? currentColorIndex + 1 : 0;
            Color nextColor = colors[nextColorIndex];
            // Starting from CurrentColor rather than the stored entry lets a fade cut short by
            // SetColors carry on from what is shown.
            yield return StartCoroutine(LerpBackgroundColors(CurrentColor, nextColor, speed));
            currentColorIndex = nextColorIndex;

            speed = 1f / colorsCrossFadeTime;
        }
    }

    IEnumerator LerpBackgroundColors(Color fromColor, Color toColor, float speed)
    {
        float t = 0;
        while (t < 1)
        {
            SetColor(Color.Lerp(fromColor, toColor, t));
            t += speed * Time.deltaTime;
            yield return null;
        }

        // The loop stops once t reaches 1 without drawing that step, so the exact target is set
        // here.
        SetColor(toColor);
    }

    void SetColor(Color col)
    {
        foreach (Image image in images)
        {
            image.color = col;
        }
    }
}
