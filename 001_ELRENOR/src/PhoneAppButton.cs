/*
 * Sets up one phone app button from saved player data on Awake: a positive progress value unlocks
 * it, and a positive count of new items shows a badge with that count. CheckFirstUnlock saves a
 * per-app flag so the reveal in PlayEffect plays only on the first unlock. DisableNotif clears the
 * badge, and the static cheat unlocks every button it finds.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class PhoneAppButton : MonoBehaviour
{
	public Vector2 ScreenPivot;

    [SerializeField] LanriTec.PhonePopup.PhoneApp appType;
    [SerializeField] Button button;
    [SerializeField] NotificationCounter notifObject;
	[SerializeField] GameObject lockObject;
	[SerializeField] GameObject smallParticleVFX;
    [SerializeField] Animator buttonAnimator;

	/// <summary>
	/// Set by CheckFirstUnlock and reset right after it is read, so it holds the result of a single
	/// check.
	/// </summary>
	bool firstUnlok;


	public int NotificationCount {
		get {
			return notifObject.Count;
		}
	}

    void Awake () {
        button.interactable = false;

		int progress = 0;
		int newsCount = 0;
		bool hasNews = false;

		switch(appType)
		{
		case LanriTec.PhonePopup.PhoneApp.Snapgram:
			progress = PlayerData.LoadInt("Snapgram_post_key", 0);
			newsCount = PlayerData.LoadInt("Snapgram_new_posts_key", 0);
			hasNews = newsCount > 0;
			break;
		case LanriTec.PhonePopup.PhoneApp.Storybook:
			progress = PlayerData.LoadInt("Storybook_post_key", 0);
			newsCount = PlayerData.LoadInt("Storybook_new_posts_key", 0);
			hasNews = newsCount > 0;
			break;
		case LanriTec.PhonePopup.PhoneApp.Twinkle:
			progress = PlayerData.LoadInt("Twinkle_chat_key", 0);
			newsCount = PlayerData.LoadInt("Twinkle_new_chats_key",0);
			hasNews = newsCount > 0;
			break;
		case LanriTec.PhonePopup.PhoneApp.Shop:
			progress = PlayerData.LoadInt("AllLevels",0) > 0 ? 1 : 0;
			newsCount = 0;
			AllShopUpgrades AllShopList = Shop.Instance.GetAllShopUpgrades();
			for (int i = 0; i < AllShopList.Upgrades.Count; i++)
			{
				// An upgrade whose saved state is 0, that is now unlocked and that is not the
				// current level's free upgrade, is saved as 1 and counted; an upgrade already at 1
				// is counted too. Example: states 0 (now unlocked), 1 and 0 (still locked) give a
				// count of 2.
				int UnlockCheck = PlayerData.LoadInt("Shop_Item_State"+i, 0);
				if (UnlockCheck == 0 && AllShopList.Upgrades[i].Unlocked() && !AllShopList.Upgrades[i].IsCurrentLevelFreeUpgrade())
                {
					PlayerData.SaveInt("Shop_Item_State"+i, 1);
					newsCount++;
				}
				if (UnlockCheck == 1)
				{
					newsCount++;
				}
			}
			hasNews = (newsCount > 0) && PlayerData.LoadInt("AllLevels",0) > 0;


			if (hasNews)
			{
				// For the shop, news alone can play the first-unlock effect. The progress check
				// below then finds the flag already saved and does not play it a second time.
				CheckFirstUnlock();
				if (firstUnlok)
				{
					Invoke("PlayEffect", 1f);
				}
				firstUnlok = false;
			}
			break;
		}

        if (progress > 0)
        {
			CheckFirstUnlock();
			if (firstUnlok)
			{
				Invoke("PlayEffect", 1f);
			}
			firstUnlok = false;

			button.interactable = true;
			lockObject.SetActive(false);
        }

		if (hasNews)
		{
			notifObject.gameObject.SetActive(true);
			notifObject.SetCountText(newsCount);
			// After 3 seconds the button jumps, but only if the string saved under
			// Last_app_content_key, "Shop" by default, equals this app type's name.
			CustomInvoke.Invoke (this, () => {
				if (PlayerData.LoadString ("Last_app_content_key", "Shop") == appType.ToString()) {
					buttonAnimator.SetBool ("Jump", true);
				}
			}, 3f);
		}
	}

	public void DisableNotif()
	{
        buttonAnimator.SetBool("Jump", false);
		notifObject.SetCountText (0);
		notifObject.gameObject.SetActive (false);
		// For the three social apps, this zeroes the saved count that Awake reads for the badge.
		switch(appType)
		{
		case LanriTec.PhonePopup.PhoneApp.Snapgram:
			PlayerData.SaveInt("Snapgram_new_posts_key", 0);
			break;
		case LanriTec.PhonePopup.PhoneApp.Storybook:
			PlayerData.SaveInt("Storybook_new_posts_key", 0);
			break;
		case LanriTec.PhonePopup.PhoneApp.Twinkle:
			PlayerData.SaveInt("Twinkle_new_chats_key",0);
			break;
		case LanriTec.PhonePopup.PhoneApp.Shop:
			AllShopUpgrades AllShopList = Shop.Instance.GetAllShopUpgrades();
			break;
		}
	}


    /// <summary>
    /// Reads the app's saved first-unlock flag. When it is still 0, sets firstUnlok and saves 1, so
    /// later calls, in this session or later ones, return without setting it. The Storybook read
    /// and write both use the key Stroybook_first_unlock, and the two must stay matched.
    /// </summary>
    void CheckFirstUnlock()
    {
		bool firstUnlock = false;
		switch(appType)
		{
		case LanriTec.PhonePopup.PhoneApp.Snapgram:
			firstUnlock = PlayerData.LoadInt("Snapgram_first_unlock", 0) == 0;
			break;
		case LanriTec.PhonePopup.PhoneApp.Storybook:
			firstUnlock = PlayerData.LoadInt("Stroybook_first_unlock", 0) == 0;
			break;
		case LanriTec.PhonePopup.PhoneApp.Twinkle:
			firstUnlock = PlayerData.LoadInt("Twinkle_first_unlock", 0) == 0;
			break;
		case LanriTec.PhonePopup.PhoneApp.Shop:
			firstUnlock = PlayerData.LoadInt("Shop_first_unlock", 0) == 0;
			break;
		}
        
        if (!firstUnlock)
        {
            return;
        }

        firstUnlok = true;

        switch (appType)
        {
            case LanriTec.PhonePopup.PhoneApp.Snapgram:
                PlayerData.SaveInt("Snapgram_first_unlock", 1);
                break;
            case LanriTec.PhonePopup.PhoneApp.Storybook:
                PlayerData.SaveInt("Stroybook_first_unlock", 1);
                break;
            case LanriTec.PhonePopup.PhoneApp.Twinkle:
                PlayerData.SaveInt("Twinkle_first_unlock", 1);
                break;
            case LanriTec.PhonePopup.PhoneApp.Shop:
                PlayerData.SaveInt("Shop_first_unlock", 1);
                break;
        }
    }

	public void CheatUnlock()
    {
		button.interactable = true;
		lockObject.SetActive(false);
	}

	/// <summary>
	/// Hides the badge while LeanTween scales the lock icon to zero over 0.5 s, then shows the
	/// badge again. It also spawns the particle effect centered on this button and runs the blink
	/// effect.
	/// </summary>
	public void PlayEffect()
    {
        if(notifObject.gameObject.activeSelf)
        {
            notifObject.gameObject.SetActive(false);
        }
        LeanTween.scale(lockObject, Vector3.zero, 0.5f).setOnComplete(()=>{
            notifObject.gameObject.SetActive(true);
        });

		GameObject partObj = Instantiate(smallParticleVFX);
		partObj.transform.SetParent(transform);
		partObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		partObj.transform.localScale = Vector3.one;

		StaticLeanTweenUIBlinker.Effect(GetComponent<RectTransform>(), 0.4f, 0.5f, 1f);

    }

    [CheatFunction(CheatCategory.Data)]
    public static void UnlockPhoneAppButtons()
    {
        // FindObjectsOfType returns active buttons only, and saved progress is not changed.
        PhoneAppButton[] buttons = GameObject.FindObjectsOfType<PhoneAppButton>();

        foreach (var button in buttons)
        {
            button.CheatUnlock();
        }
    }
}
