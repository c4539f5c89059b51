/*
 * Holds the level buttons of one chapter of the world map. Init gathers the WorldMapDayButton_UI
 * children, in hierarchy order, and hands each of them this container's six sprites. Show and Hide
 * set the "open" bool on an optional Animator. The index lookups use the gathered order, so Init
 * must run before GetLevelBalancingAt or GetLevelIndex.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class LevelNodesContainer : MonoBehaviour
{
    [SerializeField] private Sprite backgroundSprite;
    [SerializeField] private Sprite unplayedSprite;
    [SerializeField] private Sprite playedSprite;
    [SerializeField] private Sprite lockedSprite;
    [SerializeField] private Sprite hookSprite;
    [SerializeField] private Sprite holeSprite;

    public int ChapterId;

    private WorldMapDayButton_UI[] nodes;

    private Animator myAnimator;

    private void Awake()
    {
        myAnimator = GetComponent<Animator>();
    }

    public void Init()
    {
        InitLevelNodes();
    }

    private void InitLevelNodes()
    {

        nodes = GetComponentsInChildren<WorldMapDayButton_UI>();

        foreach(WorldMapDayButton_UI node in nodes)
        {
            node.SetButtonImageSprites(backgroundSprite, unplayedSprite, playedSprite, lockedSprite, hookSprite, holeSprite);
        }
    }

    public void Show()
    {
        // Without an Animator on this object, Show and Hide do nothing.
        if (myAnimator)
        {
            myAnimator.SetBool("open", true);
        }
    }

    public void Hide()
    {
        if (myAnimator)
        {
            myAnimator.SetBool("open", false);
        }
    }

    public LevelBalancing GetLevelBalancingAt(int index)
    {
        // The index follows hierarchy order, with 0 being the first child button found.
        return nodes[index].GetBalancing();
    }

    public int GetLevelIndex(LevelBalancing balancing)
    {
        for(int i = 0; i < nodes.Length; i++)
        {
            // Balancings are compared with ==, and the first matching node wins.
            if(balancing == nodes[i].GetBalancing())
            {
                return i;
            }
        }
        // Returned when no node holds that balancing.
        return -1;
    }
}
