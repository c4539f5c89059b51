/*
 * Pooled UI element that turns its animator and all child images back on when spawned and off when
 * despawned, looking both up lazily and caching them.
 */
using UnityEngine;
using UnityEngine.UI;
using ELRENOR;
using DG.Tweening;

public class MoodDrop_UI : AutoDespawnPoolableMono
{
    private Animator _animator;
    private Image[] _images;

    public Animator Animator
    {
        get
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }
            return _animator;
        }
    }

    public Image[] Images
    {
        get
        {
            if (_images == null)
            {
                // Cached on first access, so images added as children later are not included.
                _images = GetComponentsInChildren<Image>();
            }

            return _images;
        }
    }

    public override void OnSpawn()
    {
        base.OnSpawn();
        Animator.enabled = true;
        // Rebind returns the animator to its default state, so each spawn plays from the
        // beginning.
        Animator.Rebind();
        for (int i = 0; i < Images.Length; i++)
        {
            Image image = Images[i];
            image.enabled = true;
        }
    }

    public override void OnDespawn()
    {        
        base.OnDespawn();
        // Disabling the animator and images hides the pooled instance while it waits to be reused.
        Animator.enabled = false;
        for (int i = 0; i < Images.Length; i++)
        {
            Image image = Images[i];
            image.enabled = false;
        }
    }
}
