using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using UnityEngine.Events;
using ELRENOR.Core;


namespace ELRENOR
{
	/// <summary>
	/// Static manager for pop-up windows: keeps an ordered stack of open windows, last entry on
	/// top, mirrored in each window's sibling order, plus one shared blocker overlay and a loading
	/// animator.
	/// </summary>
	public static class PopupManager
	{
		public static bool applicationQuiting = false; // To be set to true from GameManagerComponent when quitting
		/// <summary>
		/// False once quitting has been flagged; stack changes and new spawns are skipped from then
		/// on.
		/// </summary>
		public static bool IsPlaying { get { return applicationQuiting == false; } }
		public static string popupListPath { get { return popupListFolder + "/PopupList"; } }
		public static string popupListFolder { get { return "Parameters"; } }
		/// <summary>
		/// Loaded from Resources on first access and cached; stays null and logs an error on every
		/// access if the asset is missing.
		/// </summary>
		public static PopupList popupList
		{
			get
			{
				if (_popupList == null) {
					_popupList = Resources.Load<PopupList>(popupListPath);
					if (_popupList == null) {
						Debug.LogError("Couldn't find popupList at "+popupListPath);
					}
				}

				return _popupList;
			}
		}
		private static PopupList _popupList;
		#region List
		public static List<PopupBaseWindow> stack
		{
			get
			{
				if (_stack == null)
				{
					_stack = new List<PopupBaseWindow>();
				}
	
				return _stack;
			}
			set
			{
				_stack = value;
			}
		}
		private static List<PopupBaseWindow> _stack;
		#endregion
		static Animator _loadingAnimator;
		static UI_Blocker _blocker;

		static PopupManager()
		{
			// Hooks level clearing to wipe the stack and blocker; this runs the first time any
			// member of the class is touched.
			GameEventSystem.Events.onClearLevel.AddListener(OnClearLevel, popupList);
		}

		/// <summary>
		/// Looks up by tag, then by object name, then takes any Canvas in the scene, so it can
		/// return a canvas other than the main one, or null.
		/// </summary>
		public static Canvas FindMainCanvas(bool cineCanvas = false)
		{
            string targetTag = cineCanvas ? "CineCanvas" : "MainCanvas";
            GameObject mainCanvasGo = GameObject.FindGameObjectWithTag(targetTag);
			if (mainCanvasGo == null) {
				mainCanvasGo = GameObject.Find(targetTag);
			}
			Canvas canvas = null;
			if(mainCanvasGo != null) {
				canvas = mainCanvasGo.GetComponent<Canvas>();
				if (canvas == null) {
					canvas = mainCanvasGo.GetComponentInChildren<Canvas>();
				}
			}
			if (canvas == null) {
				Debug.LogWarning("Failed to find MainCanvas");
				//Otherwise, try to get an active canvas anyway
				canvas = UnityEngine.Object.FindObjectOfType<Canvas>();
			}
			
			return canvas;
		}
        private static Animator loadingAnimator
		{
			get
			{
				if (_loadingAnimator == null) {
					var loadingCanvasGo = GameObject.Find("LoadingCanvas");
					if (loadingCanvasGo) {
						_loadingAnimator = loadingCanvasGo.GetComponent<Animator>();
                    } else {
                        Debug.LogWarning("Failed to find Loading Canvas");
                    }
				}
				return _loadingAnimator;
			}
		}

		/// <summary>
		/// Set or Hide the MainBlocker according to the specified param block.
		/// </summary>
		/// <param name="block">If set to <c>true</c> block.</param>
		public static void SetBlocker(bool block)
		{
            if (_blocker != null) {
                _blocker.SetBlocker(block);
            }
		}

		/// <summary>
		/// Gets the MainBlocker.
		/// </summary>
		/// <returns>The blocker.</returns>
		private static UI_Blocker GetBlocker()
		{
            if (_blocker) {
                return _blocker;
            }
			// Created lazily under the main canvas and reused until destroyed; Unity's null check
			// makes a destroyed blocker count as missing.
			var blocker = UI_Helper.PopUIPrefabWithAnchors(popupList.Blocker, FindMainCanvas().transform);
			_blocker = blocker;
			return blocker;
		}

		/// <summary>
		/// Sets the blocker sibling index.
		/// </summary>
		/// <param name="i">The index.</param>
		public static void SetBlockerSiblingIndex(int i)
		{
			if(_blocker) {
				_blocker.transform.SetSiblingIndex(i);
			}
		}
		/// <summary>
		/// Pop a popup with the specified strictTypeReuse.
		/// Use this method in c# scripts, each of your popup type has their own need
		/// When prefabpopup is already opened, you may want to allow only children of current type to be reused
		/// </summary>
		/// <param name="strictTypeReuse">If set to <c>true</c> strict type reuse.</param>
		/// <typeparam name="T">The type to path</typeparam>
		public static T PopWindow<T>(bool strictTypeReuse = true) where T : PopupBaseWindow
		{
			// Exactly one prefab of type T must exist under Resources/Popups; none or several
			// throws, listing the names found.
			var prefabs = Resources.LoadAll<T>("Popups");
			if (prefabs.Length == 0) {
                throw new Exception("No "+typeof(T).Name+" found in Resources/Popups");
			}
			if (prefabs.Length > 1) {
                string msg = "More than one popup of type "+typeof(T).Name + "found in Resources/Popups";
				foreach (var item in prefabs)
				{
					msg += "\n- "+item.name;
				}
				throw new Exception(msg);
			}

			return PopWindow(prefabs[0], strictTypeReuse, false, string.Empty);
		}

		/// <summary>
		/// Pops up the window.
		/// </summary>
		/// <param name="prefabPopup">Prefab popup.</param>
		/// <param name="strictTypeReuse">If set to <c>true</c> strict type reuse.</param>
		/// <param name="cine">If this popup needs to be in the Cinematic Canvas.</param>
		/// <param name="overrideParentCanvasName">If you want to change the canvas this window is popping in, override OverrideParentCanvas() in your popup class</param>
		/// <param name="useSafeArea">Define whether or not the window is parented to the camera or the SafeArea gameobject.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static T PopWindow<T>(T prefabPopup, bool strictTypeReuse = false, bool cine = false, string overrideParentCanvasName = "", bool useSafeArea = false) where T : MonoBehaviour
		{
			T popupSpawned = null;
			Canvas canvas = FindMainCanvas(cine);
			// No canvas means nothing is spawned and null is returned to the caller.
			if (! canvas) {
				// When closing a reward screen, it happens multiple times
				return null;
			}

			RectTransform prefabRect = prefabPopup.GetComponent<RectTransform>();
			PopupBaseWindow popupWindow = prefabPopup as PopupBaseWindow;
			if (popupWindow)
			{
				// An empty name defers to the window's own override; a non-empty argument wins
				// over it.
				overrideParentCanvasName = overrideParentCanvasName == string.Empty ? popupWindow.OverrideParentCanvas() : overrideParentCanvasName;
				if(!string.IsNullOrEmpty(overrideParentCanvasName)) {
					var otherCanvas = canvas.transform.Find(overrideParentCanvasName);
					if (otherCanvas) {
						canvas = otherCanvas.GetComponentInChildren<Canvas>();
					} else {
						// Throws if no object with that name exists, since the Find result is used
						// without a check.
						canvas = GameObject.Find(overrideParentCanvasName).GetComponent<Canvas>();
					}
				}

				if (IsPlaying && popupWindow.IsReusable())
				{
					// Strict reuse matches the exact runtime type of the prefab; otherwise any T,
					// including subclasses, under the canvas is reused, inactive ones included.
					popupSpawned = strictTypeReuse
								   ? canvas.gameObject.GetComponentInChildren(prefabPopup.GetType(), true) as T
								   : canvas.gameObject.GetComponentInChildren<T>(true);

					if (popupSpawned && popupSpawned.enabled) {
						Debug.LogWarning("Reusing an already active Popup (" + popupSpawned.name + ").", popupSpawned);
					}
				}

				if (IsPlaying && popupWindow.UsesLoadingScreen()) {
                    ShowLoadingScreen();
                }
			}

			// With useSafeArea the canvas must contain a SafeArea component, or this throws.
			var canvasForPopup = useSafeArea ? canvas.gameObject.GetComponentInChildren<Crystal.SafeArea>().transform : canvas.transform;
			if (useSafeArea) {
				canvasForPopup.SetAsLastSibling();		// To clear the Blocker
			}

			// After quitting nothing is spawned, so popupSpawned can stay null and the lines below
			// throw.
			if (! popupSpawned && IsPlaying)
			{
				popupSpawned = UI_Helper.PopUIPrefabWithAnchors<T>(prefabPopup, canvasForPopup);
			}

            var popupBase = popupSpawned as PopupBaseWindow;
			if (popupBase) {
                // Deactivated first so the reused or new window opens through its own transition
                // instead of showing in its current state.
                popupSpawned.gameObject.SetActive(false);
			}

			popupSpawned.gameObject.transform.SetAsLastSibling();
            UI_Helper.ApplyRectTransformOnGameObject(popupSpawned.gameObject, prefabRect);

			if (popupBase) {
				popupBase.OpenThenEnableCanvasAtNextFrame();
			}
			else {
				// if it is a T which is not a PopupBaseWindow, just set it Active
				popupSpawned.gameObject.SetActive(true);
			}

			return popupSpawned;
		}

        /// <summary>
        /// Moves every UnBlocable window to the end of the stack and to the last sibling, keeping
        /// their relative order; the final entry is never examined.
        /// </summary>
        public static void SetUnblocableWindowsOnTop()
        {
			int cnt = stack.Count - 1;
            for (int i = 0; i < cnt; i++)
			{
				var window = stack[i];
				if (window.UnBlocable)
				{
					stack.RemoveAt(i);
					stack.Add(window);
					window.transform.SetAsLastSibling();
					cnt--;
					// The removed element shifted the rest left, so the same index is checked
					// again and the scan bound shrinks.
					i--;
				}
			}
        }

        public static void AddOnStack(PopupBaseWindow newWindow)
        {
            if (!IsPlaying) {
				return;
            }

			// The blocker is opened before the window is placed, so the window's sibling index
			// ends up above it.
			if (newWindow.UsesBlocker())
			{
				GetBlocker();
				_blocker.Open();
				_blocker.SetColor(newWindow.BlockerColor());
			}

			if (stack.Contains(newWindow))
			{
				PutOnTopOfStack(newWindow);
			}
			else
			{
				stack.Add(newWindow);
				newWindow.transform.SetAsLastSibling();
			}

            // A full-screen window hides every other stacked canvas to save drawing;
            // RemoveFromStack re-enables them.
            if (newWindow.IsFullScreen())
            {
                foreach (var item in stack)
                {
                    if (item != newWindow) {
                        item.canvas.enabled = false;
                    }
                }
            }
		}

		public static T GetFromStack<T>() where T : PopupBaseWindow
		{
			foreach (var window in stack)
			{
				// Exact type match only; a subclass of T is not returned.
				if (window.GetType() == typeof(T)) {
					return window as T;
				}
			}
            return null;
		}

		private static void PutOnTopOfStack(PopupBaseWindow window)
		{
			if (!stack.Contains(window))
				return;
			
			stack.Remove(window);
			stack.Add(window);
			window.transform.SetAsLastSibling();
		}

		/// <summary>
		/// Removes the from stack.
		/// A PopupWindow or UI_Blocker calls this to be removed from their stack, once their closing transition is complete
		/// </summary>
		/// <param name="windowToRemove">Window to remove.</param>
		public static void RemoveFromStack(PopupBaseWindow windowToRemove)
		{
			if (!IsPlaying)
				return;
			
            // The blocker never removes itself through this path; it is managed below.
            if (windowToRemove.GetType().DerivesFrom(typeof(UI_Blocker))) {
                return;
            }

            string debugStack = "Closing " + windowToRemove.name + "...\nStack:";
			for (int i = 0; i < stack.Count; i++) {
                debugStack += "\n" + i + ":" + stack[i].name + " #" + stack[i].transform.GetSiblingIndex();
			}

			int? blockerIndex = null;
			if (_blocker)
			{
                // Walks down from the top to find the nearest remaining window below that wants
                // the blocker, stopping at the removed window or a full-screen one.
                for (int i = stack.Count; --i >= 0;)
				{
					PopupBaseWindow window = stack[i];
					if (window != windowToRemove)
					{
						if (window.UsesBlocker()) {
							/* if (stack has an uncessary blocker after removing windowToRemove)
							   then set the blocker in order to cover the next element in the stack*/

							// Prevent negative index
							int newSiblingIndex = Mathf.Max(0, window.transform.GetSiblingIndex());
							// If the next popup sibling index is above the blocker index -1 because we're moving down
							if (newSiblingIndex > _blocker.transform.GetSiblingIndex())
							{
								// Moving the blocker down shifts that window's index by one, so
								// the target slot is one lower to land just under it.
								newSiblingIndex--;
							}

							_blocker.transform.SetSiblingIndex(newSiblingIndex);
							blockerIndex = i;
							break;
						}
						else if (window.IsFullScreen()) {
							// If we find a full screen stack item
							break;
						}
					}
					else {
                        debugStack += StringExtensions.InColor("\nIndex to remove : ", Color.blue) + i;
                        break;
					}
				}
			}

            debugStack += "\nBlocker Index " + blockerIndex;

            // Show lower canvas
            int current = stack.IndexOf(windowToRemove);
			// Re-enables canvases below the removed window down to and including the first
			// full-screen one, undoing what AddOnStack hid.
			while (--current >= 0) {
				var window = stack[current];
                window.canvas.enabled = true;
				if(window.IsFullScreen()) {
					break;
				}
			}

			stack.Remove(windowToRemove);

			if (_blocker != null)
			{
				// In case the blocker is added into the stack
				stack.Remove(_blocker);
			}

			// Re-add the blocker at a custom index, if we were able to find one
			if (blockerIndex.HasValue)
			{
				int index = blockerIndex.Value;
				// The blocker goes back at the index of the window it now covers, or at the end if
				// that index is out of range.
				if (stack.InRange(index)) {
					stack.Insert(index, _blocker);
				} else {
					stack.Add(_blocker);
				}
			}
			else if (_blocker) {
				// No window below needs the blocker, so it is closed.
				_blocker.Close();
			}
		}

		public static void ShowLoadingScreen()
		{
            if (loadingAnimator == null) {
				return;
            }
			loadingAnimator.SetTrigger("Open");
		}

		public static void HideLoadingScreen()
		{
			if (loadingAnimator == null) {
				return;
			}
			loadingAnimator.SetTrigger("Close");
		}

        public static void Clear()
        {
			for (int i = 0; i < stack.Count; i++)
			{
				if (stack[i] != _blocker) {
					// Destroys only the component, not its GameObject.
					UnityEngine.Object.Destroy(stack[i]);
				}
			}
            // The blocker reference is not cleared, but Unity's null check treats it as missing
            // once destroyed.
            DestroyBlocker();
            stack.Clear();
        }

		public static void DestroyBlocker()
		{
			if (!_blocker) {
				return;
            }
			UnityEngine.Object.Destroy(_blocker.gameObject);
		}

		private static void OnClearLevel()
        {
            Clear();
        }
	}
}
