// Stand-in for LeanTween's static tween calls (LeanTween.move, scale, alpha, value...) as the game calls them.
// Each call starts an LTDescr on the frame loop: a RectTransform moves by its anchored position, a GameObject by
// its world position; alpha and color act on the UI graphics or renderers of the object and its children.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class LeanTween
{
    static float Lerp(float from, float to, float ratio)
    {
        return from + (to - from) * ratio;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var from = Vector3.zero;
        return LTDescr.Start(gameObject, time, () => from = gameObject.transform.position,
            r => gameObject.transform.position = Vector3.LerpUnclamped(from, to, r));
    }

    // follows the target transform while it moves
    public static LTDescr move(GameObject gameObject, Transform to, float time)
    {
        var from = Vector3.zero;
        return LTDescr.Start(gameObject, time, () => from = gameObject.transform.position,
            r => gameObject.transform.position = Vector3.LerpUnclamped(from, to.position, r));
    }

    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        var from = Vector3.zero;
        return LTDescr.Start(rectTrans.gameObject, time, () => from = rectTrans.anchoredPosition3D,
            r => rectTrans.anchoredPosition3D = Vector3.LerpUnclamped(from, to, r));
    }

    public static LTDescr moveX(RectTransform rectTrans, float to, float time)
    {
        float from = 0f;
        return LTDescr.Start(rectTrans.gameObject, time, () => from = rectTrans.anchoredPosition.x,
            r => rectTrans.anchoredPosition = new Vector2(Lerp(from, to, r), rectTrans.anchoredPosition.y));
    }

    public static LTDescr moveY(RectTransform rectTrans, float to, float time)
    {
        float from = 0f;
        return LTDescr.Start(rectTrans.gameObject, time, () => from = rectTrans.anchoredPosition.y,
            r => rectTrans.anchoredPosition = new Vector2(rectTrans.anchoredPosition.x, Lerp(from, to, r)));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var from = Vector3.zero;
        return LTDescr.Start(gameObject, time, () => from = gameObject.transform.localScale,
            r => gameObject.transform.localScale = Vector3.LerpUnclamped(from, to, r));
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        return scale(rectTrans.gameObject, to, time);
    }

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        var from = Vector3.zero;
        return LTDescr.Start(gameObject, time, () => from = gameObject.transform.localEulerAngles,
            r => gameObject.transform.localEulerAngles = Vector3.LerpUnclamped(from, to, r));
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        float from = 0f;
        return LTDescr.Start(gameObject, time, () => from = gameObject.transform.localEulerAngles.z,
            r =>
            {
                var angles = gameObject.transform.localEulerAngles;
                gameObject.transform.localEulerAngles = new Vector3(angles.x, angles.y, Lerp(from, to, r));
            });
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return LTDescr.Start(gameObject, time, null, r => callOnUpdate(Lerp(from, to, r)));
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        float from = 0f;
        return LTDescr.Start(canvasGroup.gameObject, time, () => from = canvasGroup.alpha,
            r => canvasGroup.alpha = Lerp(from, to, r));
    }

    // the UI graphics of the object and its children
    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        Graphic[] graphics = null;
        float[] from = null;
        return LTDescr.Start(rectTrans.gameObject, time, () =>
        {
            graphics = rectTrans.GetComponentsInChildren<Graphic>();
            from = Array.ConvertAll(graphics, g => g.color.a);
        }, r =>
        {
            for (int i = 0; i < graphics.Length; i++)
            {
                var c = graphics[i].color;
                c.a = Lerp(from[i], to, r);
                graphics[i].color = c;
            }
        });
    }

    // the renderers of the object and its children: a sprite's colour, else the material's
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        Renderer[] renderers = null;
        float[] from = null;
        return LTDescr.Start(gameObject, time, () =>
        {
            renderers = gameObject.GetComponentsInChildren<Renderer>();
            from = Array.ConvertAll(renderers, rend => RendererColor(rend).a);
        }, r =>
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                var c = RendererColor(renderers[i]);
                c.a = Lerp(from[i], to, r);
                if (renderers[i] is SpriteRenderer sprite) sprite.color = c;
                else renderers[i].material.color = c;
            }
        });
    }

    static Color RendererColor(Renderer renderer)
    {
        return renderer is SpriteRenderer sprite ? sprite.color : renderer.material.color;
    }

    public static LTDescr color(RectTransform rectTrans, Color to, float time)
    {
        Graphic[] graphics = null;
        Color[] from = null;
        return LTDescr.Start(rectTrans.gameObject, time, () =>
        {
            graphics = rectTrans.GetComponentsInChildren<Graphic>();
            from = Array.ConvertAll(graphics, g => g.color);
        }, r =>
        {
            for (int i = 0; i < graphics.Length; i++) graphics[i].color = Color.LerpUnclamped(from[i], to, r);
        });
    }

    public static void cancelAll()
    {
        LTDescr.CancelAll();
    }
}
