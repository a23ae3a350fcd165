/*
 * Drives a slide-in side menu. Awake wires the menu button, the glass pane, the swipe drag and the
 * menu item buttons; Start shows a one-time swipe hint, waits until layouts have a width, places
 * the menu in its closed position and fills the recommended game buttons. SlideIn and SlideOut
 * tween menuList.anchoredPosition.x between 0 (open) and plus or minus its width (closed). They
 * share _slideAnimation and _isSlideAnimating, so a new slide cancels a running one and drags are
 * ignored while one runs. Menu buttons fire _stopDraggingSubject to end a drag in progress, and
 * four of them first check guest status, cached in _isGuest.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TORVATRA.Unity.Utils;

namespace TORVATRA.Unity
{
	public class NavigationDrawer : MonoBehaviour
	{
		public enum AnimationType
		{
			SlideInLeft,
			SlideInRight,
		}

		public enum LaunchType
		{
			Swipe,
			MenuButton,
		}

		public AnimationType  animationType;
		public LaunchType     launchType;
		public RectTransform  menuList;
		public Button         menuButton;
		public RectTransform  draggableRect;
		public CanvasGroup    glassPane;
		public Image          swipeNavigationLeft;
		public Image          swipeNavigationRight;
		public Button         gameStoreButton;
		public Button         chargePointsButton;
		public Button         myGamesButton;
		public Button         communityButton;
		public Button         settingsButton;
		public Button         tosButton;
		public Button         inquiryButton;
		public Button         informationButton;
		public GameObject     recommendedGamesSectionHeader;
		public List<Button>   recommendedGameButtons;

		/// <summary>
		/// Set to 1 once the hint has been shown; read by HasSwipeNavigationBeenShown.
		/// </summary>
		private const string PrefKeyHasSwipeNavigationBeenShown = "TORVATRA.Unity.NavigationDrawer.HasSwipeNavigationBeenShown";
		private static NavigationDrawer _instance;
		/// <summary>
		/// A full-width slide takes 0.3 s, and shorter slides are scaled down in proportion; the
		/// hint fades also use it.
		/// </summary>
		private const float AnimationDuration  = 0.3f;
		/// <summary>
		/// Anchored-position distance within which SlideIn and SlideOut snap instead of tweening;
		/// InitLayout also offsets draggableRect by it.
		/// </summary>
		private const float SlideAnimationPositionThreshold = 3.6f;

		/// <summary>
		/// Only in Swipe mode: marks the hint as shown first, then fades the left or right hint
		/// image in over 0.3 s, holds it 3.6 s, and fades it out.
		/// </summary>
		public static void ShowSwipeNavigation()
		{
			if (instance.launchType != LaunchType.Swipe) {
				return;
			}
			PlayerPrefs.SetInt(PrefKeyHasSwipeNavigationBeenShown, 1);

			var target = instance.IsSlideInLeftAnimation() ? instance.swipeNavigationLeft : instance.swipeNavigationRight;
			target.gameObject.SetActive(true);

			// The alpha is driven each frame from the image's update stream, and completion forces
			// it to exactly 1.
			var displayUp = Tween.QuadEaseOut(target.gameObject.UpdateAsObservable(), 0.0f, 1.0f, AnimationDuration)
				.Do(
					x => {var color = target.color; color.a = x; target.color = color;},
					() => {var color = target.color; color.a = 1.0f; target.color = color;}
				);
			// Emits a single 0 after 3.6 s, keeping the element type float so it can sit between
			// the two fades.
			var delay =
				Observable.Defer(() =>
					Observable.Timer(TimeSpan.FromSeconds(3.6))
						.Select(_ => 0f));
			var displayDown = Tween.QuadEaseIn(target.gameObject.UpdateAsObservable(), 1.0f, -1.0f, AnimationDuration)
				.Do(
					x => {var color = target.color; color.a = x; target.color = color;},
					() => {var color = target.color; color.a = 0f; target.color = color; target.gameObject.SetActive(false);}
				);
			// Concat runs fade-in, hold and fade-out in order; Finally hides the image even if the
			// chain ends early.
			displayUp.Concat(delay).Concat(displayDown)
				.Finally(() => target.gameObject.SetActive(false))
				.Subscribe();
		}

		/// <summary>
		/// Looks the drawer up again when the cached one is null or destroyed, and throws if the
		/// scene has none, so the static methods need a drawer in the scene.
		/// </summary>
		private static NavigationDrawer instance
		{
			get
			{
				if (_instance == null || _instance.gameObject == null) {
					_instance = FindObjectOfType<NavigationDrawer>();
				}

				if (_instance == null) {
					throw new InvalidOperationException("'Navigation Drawer' not found in the scene");
				}

				return _instance;
			}
		}



		private void Awake()
		{
			menuButton.gameObject.SetActive(launchType == LaunchType.MenuButton);

			menuButton.OnClickAsObservable()
				.Subscribe(_ => SlideIn());

			// glassPane must carry a Button; tapping the dimmed area closes the menu.
			glassPane.GetComponent<Button>()
				.OnClickAsObservable()
				.Subscribe(_ => SlideOut());

			var draggable = draggableRect.GetComponent<Selectable>();
			// One subscription covers one drag gesture. It ends on end-drag or on a menu button
			// click, then snaps open or closed and resubscribes through RepeatUntilDestroy.
			draggable.OnDragAsObservable()
				.Where(_ => !_isSlideAnimating)
				.TakeUntil(draggable.OnEndDragAsObservable())
				.TakeUntil(_stopDraggingSubject)
				.Do(pointer => {
					if (launchType != LaunchType.Swipe) {
						return;
					}
					// Blocks clicks behind the menu while it is dragged out.
					glassPane.blocksRaycasts = true;

					var p = menuList.position;
					p.x += pointer.delta.x;
					menuList.position = p;

					// Clamps the anchored x to the closed–open range. In left mode with width 300,
					// x stays within [-300, 0]; in right mode it stays within [0, 300].
					var afp = menuList.anchoredPosition;
					if (IsSlideInLeftAnimation()) {
						if (afp.x > 0f) afp.x = 0f;
						else if (afp.x < -menuList.sizeDelta.x) afp.x = -menuList.sizeDelta.x;
					} else {
						if (afp.x < 0f) afp.x = 0f;
						else if (afp.x > menuList.sizeDelta.x) afp.x = menuList.sizeDelta.x;
					}
					menuList.anchoredPosition = afp;
				})
				.Select(pointer => pointer.delta.x / Time.deltaTime)
				.Buffer(5, 1)
				.LastOrDefault()
				.Do(buff => {
					if (launchType != LaunchType.Swipe) {
						return;
					}
					// A drag made only while a slide was animating is ignored.
					if (buff == null && _isSlideAnimating) {
						return;
					}

					// Averages the last buffer of horizontal velocities (pixels per second); below
					// -480 counts as a leftward flick and above 480 as a rightward one.
					int velocitySign = 0;
					if (buff != null) {
						float v = buff.FloatAverage();
						if (v < -480) velocitySign = -1;
						if (v > 480) velocitySign = 1;
					}
					// Without a decisive flick, the side of the half-width decides. In left mode
					// with width 300, x = -200 is below -150, giving -1 and SlideOut; x = -100
					// gives SlideIn.
					if (velocitySign == 0) {
						if (IsSlideInLeftAnimation()) {
							velocitySign = menuList.anchoredPosition.x < -menuList.sizeDelta.x / 2f ? -1 : 1;
						} else {
							velocitySign = menuList.anchoredPosition.x > menuList.sizeDelta.x / 2f ? 1 : -1;
						}
					}

					// In left mode a rightward sign opens and a leftward one closes; right mode is
					// mirrored.
					if (velocitySign < 0) {
						if (IsSlideInLeftAnimation()) {
							SlideOut();
						} else {
							SlideIn();
						}
					} else if (velocitySign > 0) {
						if (IsSlideInLeftAnimation()) {
							SlideIn();
						} else {
							SlideOut();
						}
					}
				})
				.RepeatUntilDestroy(draggableRect.gameObject)
				.Subscribe();


			// APPDEV-1665: 連続タップ制限のためThrottleFirst(1.0s)を追加
			gameStoreButton.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(1))
				.Subscribe(_ => {
					// Ends any drag in progress, which also snaps the menu open or closed before
					// the view opens.
					_stopDraggingSubject.OnNext(Unit.Default);
					SdkPlugin.OpenGameStore();
				});

			// First takes one click, SelectMany waits for the guest check, CatchIgnore drops a
			// failed check, and RepeatUntilDestroy re-arms. Clicks made while a check is pending
			// are therefore lost.
			chargePointsButton.OnClickAsObservable()
				.First()
				.SelectMany(GetGuestPlayStateAsObservable())
				.CatchIgnore()
				.RepeatUntilDestroy(this)
				.Subscribe(x => {
					_stopDraggingSubject.OnNext(Unit.Default);
					// True means the profile grade marks a guest, who gets the upgrade dialog
					// instead.
					if (x) {
						SdkPlugin.OpenUpgradeDialogForGuest();
					} else {
						// ここでViewを開いたら、jsからreadyイベントが返ってくるのでそれ通知するのはやめる
						SdkPlugin.OpenChargePointViewAsObservable().Subscribe();
					}
				});

			myGamesButton.OnClickAsObservable()
				.First()
				.SelectMany(GetGuestPlayStateAsObservable())
				.CatchIgnore()
				.RepeatUntilDestroy(this)
				.Subscribe(x => {
					_stopDraggingSubject.OnNext(Unit.Default);
					if (x) {
						SdkPlugin.OpenUpgradeDialogForGuest();
					} else {
						SdkPlugin.OpenMyGames();
					}
				});

			// APPDEV-1665: 連続タップ制限のためThrottleFirst(1.0s)を追加
			communityButton.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(1))
				.Subscribe(_ => {
					_stopDraggingSubject.OnNext(Unit.Default);
					SdkPlugin.OpenCommunity();
				});

			settingsButton.OnClickAsObservable()
				.First()
				.SelectMany(GetGuestPlayStateAsObservable())
				.CatchIgnore()
				.RepeatUntilDestroy(this)
				.Subscribe(x => {
					_stopDraggingSubject.OnNext(Unit.Default);
					if (x) {
						SdkPlugin.OpenUpgradeDialogForGuest();
					} else {
						// ここでViewを開いたら、jsからreadyイベントが返ってくるのでそれ通知するのはやめる
						SdkPlugin.OpenSettingsViewAsObservable().Subscribe();
					}
				});

			// APPDEV-1665: 連続タップ制限のためThrottleFirst(1.0s)を追加
			tosButton.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(1))
				.Subscribe(_ => {
					_stopDraggingSubject.OnNext(Unit.Default);
					SdkPlugin.OpenTermsOfServiceView();
				});

			inquiryButton.OnClickAsObservable()
				.First()
				.SelectMany(GetGuestPlayStateAsObservable())
				.CatchIgnore()
				.RepeatUntilDestroy(this)
				.Subscribe(x => {
					_stopDraggingSubject.OnNext(Unit.Default);
					if (x) {
						SdkPlugin.OpenUpgradeDialogForGuest();
					} else {
						// ここでViewを開いたら、jsからreadyイベントが返ってくるのでそれ通知するのはやめる
						SdkPlugin.OpenInquiryViewAsObservable().Subscribe();
					}
				});

			// APPDEV-1665: 連続タップ制限のためThrottleFirst(1.0s)を追加
			informationButton.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(1))
				.Subscribe(_ => {
					_stopDraggingSubject.OnNext(Unit.Default);
					SdkPlugin.OpenInfomation();
				});

			// The community button is enabled and relabelled only when SdkPlugin.communityInfo
			// reports it available.
			var comInfo = SdkPlugin.communityInfo;
			communityButton.interactable = comInfo.available;
			if (comInfo.available)
			{
				updateCommunityButtonLabel(comInfo.title);
			}

		}

		/// <summary>
		/// Expects a child named "Text"; it does nothing if the button or that child is missing.
		/// </summary>
		private void updateCommunityButtonLabel(string label)
		{
			if (communityButton != null)
			{
				var text = communityButton.transform.Find("Text");
				if (text != null)
				{
					text.GetComponent<Text>().text = label;
				}
			}
		}

		/// <summary>
		/// Shows the hint on the first run, then waits frame by frame until both rects have a
		/// nonzero width, because InitLayout and the slide math depend on sizeDelta.x.
		/// </summary>
		private IEnumerator Start()
		{
			if (!HasSwipeNavigationBeenShown()) {
				ShowSwipeNavigation();
			}

			while (menuList.sizeDelta.x <= float.Epsilon || draggableRect.sizeDelta.x <= float.Epsilon) {
				yield return null;
			}

			InitLayout();

			// The request is retried on error; if it still fails, the error is ignored and the
			// section is left as it is.
			SdkPlugin.nativeBridge.GetRecommendedGamesAsObservable()
				.Retry(3)
				.CatchIgnore()
				.Subscribe(x => {
					recommendedGamesSectionHeader.SetActive(x.Count > 0);
					// Fills at most as many buttons as exist, each opening its own game's appId.
					// With 2 games and 4 buttons, buttons 0–1 are shown and 2–3 are hidden below.
					for (var i = 0; i < Math.Min(x.Count, recommendedGameButtons.Count); i++) {
						var game = x[i];
						var button = recommendedGameButtons[i];
						button.gameObject.SetActive(true);
						button.GetComponentInChildren<Text>().text = game.title;
						button.OnClickAsObservable().Subscribe(_ => SdkPlugin.nativeBridge.OpenRecommendedGame(game.appId));
					}
					// 余りのボタンは非表示にする
					for (var i = x.Count; i < recommendedGameButtons.Count; i++) {
						recommendedGameButtons[i].gameObject.SetActive(false);
					}
				});
		}

		private void OnDestroy()
		{
			// Flushes PlayerPrefs so the hint flag persists.
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Puts the menu in its closed state. Left mode pins it to the left edge at x = -width,
		/// with draggableRect on its right side; right mode mirrors this. The glass pane stops
		/// blocking clicks, and SlideOut ends here too.
		/// </summary>
		private void InitLayout()
		{
			// menuList is activated only while the drawer's own object is active.
			if (gameObject.activeSelf) {
				menuList.gameObject.SetActive(true);
			}

			if (IsSlideInLeftAnimation()) {
				menuList.anchorMin = new Vector2(0f, menuList.anchorMin.y);
				menuList.anchorMax = new Vector2(0f, menuList.anchorMax.y);
				menuList.pivot = new Vector2(0f, menuList.pivot.y);
				menuList.anchoredPosition = new Vector2(-menuList.sizeDelta.x, menuList.anchoredPosition.y);

				draggableRect.anchorMin = new Vector2(1f, menuList.anchorMin.y);
				draggableRect.anchorMax = new Vector2(1f, menuList.anchorMax.y);
				draggableRect.pivot = new Vector2(1f, menuList.pivot.y);
				draggableRect.anchoredPosition = new Vector2(SlideAnimationPositionThreshold, menuList.anchoredPosition.y);
			} else {
				menuList.anchorMin = new Vector2(1f, menuList.anchorMin.y);
				menuList.anchorMax = new Vector2(1f, menuList.anchorMax.y);
				menuList.pivot = new Vector2(1f, menuList.pivot.y);
				menuList.anchoredPosition = new Vector2(menuList.sizeDelta.x, menuList.anchoredPosition.y);

				draggableRect.anchorMin = new Vector2(0f, menuList.anchorMin.y);
				draggableRect.anchorMax = new Vector2(0f, menuList.anchorMax.y);
				draggableRect.pivot = new Vector2(0f, menuList.pivot.y);
				draggableRect.anchoredPosition = new Vector2(-SlideAnimationPositionThreshold, menuList.anchoredPosition.y);
			}

			glassPane.blocksRaycasts = false;
		}

		/// <summary>
		/// Cancels a running slide and shows the menu and pane. Within 3.6 of open it snaps to 0;
		/// otherwise it tweens by -x over a scaled time. In left mode with width 300 and x = -150,
		/// the change is 150 over 0.15 s. Completion forces x to exactly 0.
		/// </summary>
		private void SlideIn()
		{
			_slideAnimation.Dispose();
			_isSlideAnimating = false;

			menuList.gameObject.SetActive(true);
			glassPane.blocksRaycasts = true;

			float dist;
			if (IsSlideInLeftAnimation()) {
				if (menuList.anchoredPosition.x > -SlideAnimationPositionThreshold) {
					menuList.anchoredPosition = new Vector2(0f, menuList.anchoredPosition.y);
					return;
				}

				dist = -menuList.anchoredPosition.x;
			} else {
				if (menuList.anchoredPosition.x < SlideAnimationPositionThreshold) {
					menuList.anchoredPosition = new Vector2(0f, menuList.anchoredPosition.y);
					return;
				}

				dist = -menuList.anchoredPosition.x;
			}

			var duration = AnimationDuration * Mathf.Abs(dist / (float)menuList.sizeDelta.x);

			_isSlideAnimating = true;
			_slideAnimation = Tween.QuadEaseOut(menuList.gameObject.UpdateAsObservable(), menuList.anchoredPosition, new Vector2(dist, 0f), duration)
				.Subscribe(
					x  => menuList.anchoredPosition = x,
					() => {
						menuList.anchoredPosition = new Vector2(0f, menuList.anchoredPosition.y);
						_isSlideAnimating = false;
					}
				);
		}

		/// <summary>
		/// Target is -width (left) or +width (right). Within 3.6 of it, it calls InitLayout
		/// directly. In left mode with width 300 and x = -100, the change is -200 over 0.2 s.
		/// </summary>
		private void SlideOut()
		{
			_slideAnimation.Dispose();
			_isSlideAnimating = false;

			float dist;
			if (IsSlideInLeftAnimation()) {
				if (menuList.anchoredPosition.x < -menuList.sizeDelta.x + SlideAnimationPositionThreshold) {
					InitLayout();
					return;
				}

				dist = -menuList.sizeDelta.x - menuList.anchoredPosition.x;
			} else {
				if (menuList.anchoredPosition.x > menuList.sizeDelta.x - SlideAnimationPositionThreshold) {
					InitLayout();
					return;
				}

				dist = menuList.sizeDelta.x - menuList.anchoredPosition.x;
			}

			var duration = AnimationDuration * Mathf.Abs(dist / (float)menuList.sizeDelta.x);

			_isSlideAnimating = true;
			_slideAnimation = Tween.QuadEaseIn(menuList.gameObject.UpdateAsObservable(), menuList.anchoredPosition, new Vector2(dist, 0f), duration)
				.Subscribe(
					x => menuList.anchoredPosition = x,
					() => {
						InitLayout();
						_isSlideAnimating = false;
					}
				);
		}

		/// <summary>
		/// Any value other than the two enum members throws.
		/// </summary>
		private bool IsSlideInLeftAnimation()
		{
			switch (animationType) {
			case AnimationType.SlideInLeft:
				return true;
			case AnimationType.SlideInRight:
				return false;
			default:
				throw new InvalidOperationException("invalid AnimationType");
			}
		}

		/// <summary>
		/// Starts as Disposable.Empty so the first Dispose in SlideIn or SlideOut does nothing.
		/// </summary>
		private IDisposable _slideAnimation = Disposable.Empty;
		/// <summary>
		/// True while a slide tween runs; drag events are filtered out meanwhile.
		/// </summary>
		private bool        _isSlideAnimating;
		private Subject<Unit> _stopDraggingSubject = new Subject<Unit>();


		private bool HasSwipeNavigationBeenShown()
		{
			// A missing key reads as 0, meaning the hint has never been shown.
			return PlayerPrefs.GetInt(PrefKeyHasSwipeNavigationBeenShown, 0) != 0;
		}

		/// <summary>
		/// Null means unknown; it is set from each profile lookup.
		/// </summary>
		private bool? _isGuest = null;

		private IObservable<bool> GetGuestPlayStateAsObservable()
		{
			return Observable.Defer(() => {
				// Looks up the profile while unknown or guest, so an upgraded guest is noticed on
				// a later click; once not a guest, false returns without a request.
				// ObserveOnMainThread keeps the cache write and the UI calls on Unity's main
				// thread.
				if (!_isGuest.HasValue || _isGuest.Value) {
					return RestApiHelper.Request.GetMyProfile()
						.Select(x => x.GetFirstEntry().grade == "1")
						.ObserveOnMainThread()
						.Do(x => _isGuest = x);
				} else {
					return Observable.Return(false);
				}
			});
		}
	}
}
