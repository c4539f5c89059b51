/*
 * A popup hosting one detail sub-menu at a time: ShowDetailWindow fires showDetails, removes the
 * current detail window, then creates the given prefab under detailsParent, opens it and keeps it
 * for HasSubMenu.
 */
using UnityEngine;
using ELRENOR;

public class SideMenuAttribute : PropertyAttribute
{

}

public class SideMenuUI : PopupBaseWindow
{
	public float SubMenuWidth {
		get {
			return _subMenuWidth;
		}
		set {
			_subMenuWidth = value;
		}
	}

    [SerializeField]
    private Animator detailsAnimator;

    [SerializeField]
	private RectTransform detailsParent;
    [SerializeField]
    private AnimationClip detailsOpenedClip;

    [SerializeField]
    private float _subMenuWidth;

    private SubMenuBaseWindow currentDetails = null;

	public void ShowDetailWindow(SubMenuBaseWindow details)
	{
		detailsAnimator.SetTrigger("showDetails");
        if (currentDetails != null)
        {
            //if the panel is playing show with transition
            if (PopupManager.IsPlaying)
            {
                currentDetails.Close();
            }
            else//otherwise destroy it without transition
            {
                DestroyImmediate(currentDetails.gameObject);
            }
        }

        currentDetails = UI_Helper.PopUIPrefabWithAnchors<SubMenuBaseWindow>(details, detailsParent);

        currentDetails.Open();
    }
    public bool HasSubMenu()
    {
        return currentDetails != null;
    } 
}
