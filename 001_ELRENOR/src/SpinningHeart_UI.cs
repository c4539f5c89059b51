/*
 * A pooled UI heart that, while spawned, fakes a spin by resizing its image on X and scales along
 * a curve over its lifetime, with an optional particle trail. SetForGoldenHeart and
 * SetForNormalHeart swap the sprite, and they swap the particle material on both the renderer and
 * the UIParticleSystem. OnSpawn resets both timers and switches on the animation in Update.
 * OnDespawn and Start hide the image and stop the particles.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;


public class SpinningHeart_UI : AutoDespawnPoolableMono
{
    bool isActive;
    public AnimationCurve spinCurve;
    public AnimationCurve scaleCurve;

    float rotateFactor;
    public float rotateDuration = 0.3f;

    float timeElapsed;

    [SerializeField]
    private Sprite goldenImage;

    [SerializeField]
    private Sprite normalImage;

    [SerializeField]
    private Material goldenParticleMaterial;

    [SerializeField]
    private Material normalParticleMaterial;

    [SerializeField]
    private UIParticleSystem uiParticleSystem;

    private ParticleSystem _particles;
    private ParticleSystemRenderer _renderer;
    private Image _image;
    private Transform _imageTransform;

    public ParticleSystem Particles
    {
        get
        {
            return _particles ?? (_particles = GetComponentInChildren<ParticleSystem>());
        }
    }

    public ParticleSystemRenderer Renderer
    {
        get
        {
            return _renderer ?? (_renderer = GetComponentInChildren<ParticleSystemRenderer>());
        }
    }

    public Image Image
    {
        get
        {
            return _image ?? (_image = GetComponentInChildren<Image>());
        }
    }

    public Transform ImageTransform
    {
        get
        {
            return _imageTransform ?? (_imageTransform = Image.gameObject.GetComponent<Transform>());
        }
    }

    void Start()
    {
        Image.enabled = false;
        Particles.Stop();
    }

    public void SetForGoldenHeart()
    {
        Image.sprite = goldenImage;
        Renderer.material = goldenParticleMaterial;
        uiParticleSystem.material = goldenParticleMaterial;
    }

    public void SetForNormalHeart()
    {
        Image.sprite = normalImage;
        Renderer.material = normalParticleMaterial;
        uiParticleSystem.material = normalParticleMaterial;
    }

    private void Update()
    {
        if (!isActive)
            return;

        timeElapsed += Time.deltaTime;
        rotateFactor += Time.deltaTime;

        // rotateFactor wraps back to zero after each rotateDuration, so spinCurve is sampled over
        // 0 to 1 again and again. At the default of 0.3 s, the spin repeats about three times a
        // second.
        if (rotateFactor > rotateDuration)
        {
            rotateFactor = 0;
        }

        // timeToLive is treated as milliseconds and converted to seconds, so scaleCurve is sampled
        // from 0 to 1 across the heart's lifetime. For example, a timeToLive of 2000 with 1 s
        // elapsed samples at 0.5.
        float yScale = scaleCurve.Evaluate(timeElapsed / (timeToLive / 1000f));
        float xScale = spinCurve.Evaluate(rotateFactor / rotateDuration);

        // X takes both the spin value and the lifetime scale, while Y follows only the lifetime
        // scale. This narrows and widens the sprite to imitate a turn without distorting its
        // height.
        ImageTransform.localScale = new Vector3(xScale * yScale, yScale, 1);
    }

    public override void OnSpawn()
    {
        timeElapsed = 0;
        rotateFactor = 0;
        Image.enabled = true;

        isActive = true;
    }

    public override void OnDespawn()
    {
        isActive = false;
        Image.enabled = false;
        Particles.Stop();
    }

    public void SetTrailVisibility(bool visible)
    {
        if (visible)
            Particles.Play();
        else
            Particles.Stop();
    }
}
