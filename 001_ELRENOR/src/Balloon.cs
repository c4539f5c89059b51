/*
 * Base class for animated balloon UI driven by an Animator on the same object. Init links every
 * BalloonDestroyedState behaviour in the controller back to this balloon, then fires the Open or
 * OpenWobble trigger, and Close fires the Close trigger. OnOpened invokes the onOpened listeners
 * and then removes them, so each listener runs only once. Subclasses supply the sprite change.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using ELRENOR;

public abstract class Balloon:ELRENORMono {

    #region FIELDS

    [HideInInspector]
    public Canvas parentCanvas;
    
    [SerializeField]
    protected UIPointable pointable;
    
    #endregion

    #region PROPERTIES

    [SerializeField]
    private UnityEvent onOpened;

    public bool wobbles;

    public enum zPositionEnum
    {
        overCharacter,
        onCamera
    }
    public zPositionEnum zPosition = zPositionEnum.onCamera;

    private Animator _balloonAnimator;

    #endregion

    #region METHODS

    public Animator BalloonAnimator
    {
        get
        {
            if (gameObject == null)
            {
                return null;
            }
            if (_balloonAnimator == null)
            {
                _balloonAnimator = GetComponent<Animator>();
            }
            return _balloonAnimator;
        }
    }

    public override IEnumerator Init()
    {
        // The links are set before the open trigger fires, so these behaviours already hold their
        // balloon when the controller enters their states.
        var behaviours = BalloonAnimator.GetBehaviours<BalloonDestroyedState>();
        for (var i = 0; i < behaviours.Length; i++)
        {
            behaviours[i].parentBalloon = this;
        }

        BalloonAnimator.SetTrigger(wobbles ? "OpenWobble" : "Open");
        return base.Init();
    }

    /// <summary>
    /// Destroys the balloon and, if one is set, the canvas it sits in.
    /// </summary>
    public void DestroyBalloonAndCanvas()
    {
        Destroy(gameObject);
        if (parentCanvas != null)
        {
            Destroy(parentCanvas.gameObject);
        }
    }

    public virtual void Close(bool isForced = false)
    {
        if (BalloonAnimator != null)
        {
            BalloonAnimator.SetTrigger("Close");
        }
    }
    
    public virtual void OnOpened()
	{
                Debug.LogErrorFormat("OnOpened {0}", gameObject);
        onOpened.Invoke();
        onOpened.RemoveAllListeners();
	}

    #endregion

    public abstract void ChangeBalloonDisplayedSprite(Sprite newSprite);
}
