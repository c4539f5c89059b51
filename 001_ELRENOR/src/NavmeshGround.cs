/*
 * Rebuilds this object's NavMeshSurface each time the location layout changes. It first
 * regenerates every ProjectedNavmesh in the same scene, then bakes the surface.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshSurface))]
public class NavmeshGround : MonoBehaviour
{
	// Use this for initialization
    void Awake()
    {
        using(GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events; 
            events.locationLayoutModified.AddListener(InGameRegenerateProjectionsAndBuildNavmesh);
        }
    }

    void OnDestroy()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public void InGameRegenerateProjectionsAndBuildNavmesh()
    {
        var ns = GetComponent<NavMeshSurface>();
        
        ForEach<ProjectedNavmesh>.Do( delegate(ProjectedNavmesh n) {
            // Skips projections that belong to other loaded scenes.
            if(n.gameObject.scene != gameObject.scene) return;
            n.GenerateNavMesh(LDSharedSettings.Instance, gameObject);
        });
        // Baking runs after the projections are regenerated, so it uses the updated geometry.
        ns.BuildNavMesh();
    }
}
