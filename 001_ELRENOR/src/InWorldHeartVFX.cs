using ELRENOR;
using UnityEngine;

public class InWorldHeartVFX : ParticleVFX
{
    private ParticleSystemRenderer _renderer;

    public ParticleSystemRenderer Renderer
    {
        get
        {
            // The ?? check bypasses Unity's destroyed-object null, so a destroyed renderer stays
            // cached.
            return _renderer ?? (_renderer = GetComponentInChildren<ParticleSystemRenderer>());
        }
    }

    [SerializeField]
    private Material goldHeartMaterial;

    [SerializeField]
    private Material normalHeartMaterial;

    /// <summary>
    /// Does nothing without a customer or mood; golden moods get the gold material.
    /// </summary>
    public void InitForCustomer(Customer aCustomer)
    {
        if (aCustomer == null
            || aCustomer.mood == null)
        {
            return;
        }

        Renderer.material = 
            aCustomer.mood.IsGolden() ? 
                goldHeartMaterial : normalHeartMaterial;

        // Particle textures are centered on their objects. Character positions are generally for their feet. Let's move the default
        // start up from the foot mount position.
        transform.position = aCustomer.Character.GetBalloonAnchorPosition() + Vector3.forward * 0.1f;
        // Sorting follows depth from z, so hearts layer correctly with characters.
        this.SetSortingOrder(PlaneProj.Instance.GetSortingOrder(transform.position.z));
    }

    public void SetSortingOrder(int zOrder)
    {
        Renderer.sortingOrder = zOrder;
    }
}
