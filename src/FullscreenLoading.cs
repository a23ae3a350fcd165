/*
 * Runs a loading overlay in two modes: full, with a background, a random pet image and a tip, and
 * half, with only an icon. Show calls activate the object, set the timers and restart
 * showAnimation, and hide calls restart it in closing mode. Update drives the shared timers:
 * canCloseTimer holds the overlay for a minimum time, and canCloseFlag records whether that time
 * is over. Every show and hide first calls StopAllCoroutines, so the latest call replaces one
 * still in progress.
 */
using System.Collections;
using SimpleJSON;
using UnityEngine;

public class FullScreenLoading : MonoBehaviour
{
    public static string ObjectName = "_loadingIndicatorObject";

    [SerializeField]
    GameObject IconObj;
    [SerializeField]
    public UITexture background;
    [SerializeField]
    public UITexture image;
    [SerializeField]
    UILabel lb_tips;
    [SerializeField]
    UILabel lb_name;

		//new improve loading
    [SerializeField]
    UIWidget blocker;

    public GameObject black;
    /// <summary>
    /// Minimum seconds a full overlay stays up before a hide can finish. The half value is also the
    /// minimum for half mode and the length of the background fade-in.
    /// </summary>
    const float fullShowTime = 1.0f;
    const float halfShowTime = .2f;

    /// <summary>
    /// canCloseTimer counts down in Update. A hide that arrives while canCloseFlag is false waits
    /// for the remaining value, which is read once when the wait starts.
    /// </summary>
    float canCloseTimer = 0;
    bool canCloseFlag = false;    //true=can close, false=need delay
    bool isCloseCalled = false;
    float showIconDelay = 0.5f;
    bool isFullLoading = false;
    bool callToShow;

    private Sprite _sprite;

  public bool asStartCover;
  const string defaultLoadingPetID = "1028";
  const string defaultLoadingPetName = "血染魔偶．安妮";
  /// <summary>
  /// As a start cover, the overlay opens in full mode at once and the black layer covers the first
  /// frame; Start removes it after that frame ends. Update skips the timers for a start cover, so
  /// hiddenFullLoading sets canCloseFlag itself.
  /// </summary>
  void Awake() {
    if (asStartCover) showFullLoading();
    black.SetActive(asStartCover);
  }
  IEnumerator Start() {
    yield return new WaitForEndOfFrame();
    black.SetActive(false);
  }

    void Update()
    {
        if (asStartCover) return;
        // Example for a half show with a 0.5 s delay: both flags are set, so this branch counts
        // down 0.5 s and then clears them. The else branch then counts 0.2 s before canCloseFlag
        // turns true.
        if (canCloseFlag && callToShow)
        {
            showIconDelay -= Time.deltaTime;
            if (showIconDelay <= 0)
            {
                showIconDelay = 0;
                canCloseFlag = false;
                callToShow = false;
            }
        }
        else
        {
            if (!canCloseFlag)
            {
                canCloseTimer -= Time.deltaTime;
                if (canCloseTimer <= 0)
                {
                    canCloseTimer = 0;
                    canCloseFlag = true;
                }
            }

        }
    }

    void OnDestroy() {
      if (background.mainTexture != null) {
        Destroy(background.mainTexture);
      }
      if (image.mainTexture != null) {
        Destroy(image.mainTexture);
      }
    }

    public void showFullLoading() {
        // Reduces to "inactive or not already full". A full show on an active full overlay is
        // ignored, while a full show over an active half overlay upgrades it.
        if (!gameObject.activeSelf || (gameObject.activeSelf && !isFullLoading))
        {
            isFullLoading = true;
            gameObject.SetActive(true);

            IconObj.transform.localPosition = new Vector3(246,-495,0);
            IconObj.transform.localScale = new Vector3(40,40);
            background.mainTexture = AssetsManager.CreateTextureFromDocumentPath("/loading/Background.png",TextureWrapMode.Clamp,FilterMode.Bilinear,HTTP_CACHE_CONTROL.ONE_MOUNTH);
            background.gameObject.SetActive(true);

            canCloseFlag = false;
            showIconDelay = 0;
            callToShow = false;
            canCloseTimer = fullShowTime;

            StopAllCoroutines();
            StartCoroutine(showAnimation(true));
        }
    }

    public void showHalfLoading(float showIconDelay = 0.5f)
    {

        // Half mode only starts from an inactive overlay. If any overlay is already visible, this
        // call changes nothing.
        if(APIRequester.Instance.letBackLanding){
            return;
        }


        if (!gameObject.activeSelf)
        {

            isFullLoading = false;
            gameObject.SetActive(true);
            IconObj.transform.localPosition = Vector3.zero;
            IconObj.transform.localScale = Vector3.one;
            background.gameObject.SetActive(false);

            // With a positive delay, canCloseFlag starts true, so a hide that arrives within the
            // delay closes at once without waiting. Its StopAllCoroutines ends the show before the
            // icon is activated, so short loads never show the icon.
            if (showIconDelay > 0)
            {
                this.showIconDelay = showIconDelay;
                callToShow = true;
                canCloseFlag = true;
            }
            else
            {
                canCloseFlag = false;
                this.showIconDelay = 0;
                callToShow = false;
            }

            canCloseTimer = halfShowTime;

            StopAllCoroutines();
            StartCoroutine(showAnimation(true));
        }
    }

    public void hiddenFullLoading(float delay = 0f)
    {
        if (gameObject.activeSelf) {
            if (asStartCover) {
                canCloseFlag = true;
            }
            Utility.Trace("Full loading close");
            StopAllCoroutines();
            StartCoroutine(showAnimation(false, delay));
        }
    }

    public void hiddenHalfLoading(float delay = 0f)
    {
        // Half hides leave a full overlay untouched, so only hiddenFullLoading closes full mode.
        if (gameObject.activeSelf && !isFullLoading)
        {
            StopAllCoroutines();
            StartCoroutine(showAnimation(false, delay));
        }
    }

    public void HideIcon() {
      if (IconObj != null) {
        IconObj.gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// Closes a half overlay at once, without the delay, the minimum-time wait or the fade.
    /// </summary>
    public void ForceHidenHalfLoading()
    {
        if (gameObject.activeSelf && !isFullLoading)
        {
            StopAllCoroutines();
            if (!asStartCover && isFullLoading) {
              Resources.UnloadUnusedAssets();
              System.GC.Collect();
            }
            IconObj.SetActive(false);
            SoundManger.Instance.voiceSource.volume = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;
            SoundManger.Instance._sfxAudioSource.volume = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;
            if (isFullLoading)
            {
                CommonMethod.faldInOut(background.gameObject,1.0f,0.1f,0,UITweener.Style.Once,UITweener.Method.Linear,null);
            }
            gameObject.SetActive(false);
            if (!asStartCover && isFullLoading) {
              Resources.UnloadUnusedAssets();
              System.GC.Collect();
            }
        }
    }

    IEnumerator showAnimation(bool isShow, float delay = 0f)
    {

        if (isShow)
        {

            // Only a delayed half show waits here. Full shows reset callToShow, so their icon
            // turns on at once.
            if (callToShow && showIconDelay > 0)
            {
                yield return new WaitForSeconds(showIconDelay);
            }

            IconObj.SetActive(isShow);

            //generate pet image
            var playerInfo = MainGameController.RunningGame.playerInfo;
            var isUserGuideFinished = playerInfo.IsUserGuideFinished();
            if (isFullLoading)
            {
                Texture2D image = null;
                // A random pet id from the "loading_image" list is used only after the user guide
                // is done and the id is known. In every other case image stays null and the
                // default pet below is used.
                if (isUserGuideFinished) {
                    JSONArray jsonArrayPets = Config.CurrentSetting[ConfigKey.kSysConfig]["loading_image"].AsArray;
                    lb_name.text = "";
                    lb_tips.gameObject.SetActive(false);
                    if (jsonArrayPets != null)
                    {
                        string petID = jsonArrayPets[UnityEngine.Random.Range(0, jsonArrayPets.Count)].Value;

                        if (ServerSettingManager.Instance.dict_AllPetBaseInfo.ContainsKey(petID))
                        {
                            lb_name.text = ServerSettingManager.Instance.dict_AllPetBaseInfo[petID].Name;
                            image = AssetsManager.CreatePetBigIconSpriteWithPetId(petID);
                        }

                        yield return new WaitForEndOfFrame();
                    }
                }
                if (image == null) {
                    // user havent finish user guide or something error
                    image = AssetsManager.CreatePetBigIconSpriteWithPetId(defaultLoadingPetID);
                    lb_name.text = defaultLoadingPetName;
                    yield return new WaitForEndOfFrame();
                }

                this.image.mainTexture = image;
                yield return new WaitForEndOfFrame();
                lb_tips.gameObject.SetActive(true);

                int total_count = int.Parse(Localization.Get("loading_tips_count"));
                // Tip keys use a three-digit number from 1 up to the localized count. With a count
                // of 12, a draw of 7 gives "loading_tips_007". A missing key leaves the previous
                // tip text in place.
                string tips_str = "loading_tips_" + UnityEngine.Random.Range(1, total_count + 1).ToString("D3");
                if (Localization.Exists(tips_str))
                {
                    lb_tips.text = Localization.Get(tips_str);
                }

                yield return new WaitForSeconds(delay);
                CommonMethod.faldInOut(background.gameObject,(isShow?1:0),halfShowTime,0,UITweener.Style.Once,UITweener.Method.Linear,null);
                yield return new WaitForSeconds(halfShowTime);
            }
        }else{
            if (delay != 0)
            {
                yield return new WaitForSeconds(delay);
            }
            // Example: a full show sets canCloseTimer to 1 s, so a hide 0.3 s later finds the flag
            // false and waits the 0.7 s that remain.
            if (!canCloseFlag)
            {
                yield return new WaitForSeconds(canCloseTimer);
            }
            
            // For a full overlay that is not the start cover, unused assets are freed and
            // collected before hiding and again after deactivation. There is a 0.5 s pause after
            // the first pass.
            if (!asStartCover && isFullLoading) {
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
              yield return new WaitForSeconds(.5f);
            }
            
            IconObj.SetActive(isShow);

            SoundManger.Instance.voiceSource.volume = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;
            SoundManger.Instance._sfxAudioSource.volume = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;

            if (isFullLoading)
            {
                CommonMethod.faldInOut(background.gameObject, (isShow ? 1 : 0), 0.1f, 0, UITweener.Style.Once, UITweener.Method.Linear, null);
                yield return new WaitForSeconds(.1f);
            }
            gameObject.SetActive(false);
            if (!asStartCover && isFullLoading) {
              Resources.UnloadUnusedAssets();
              System.GC.Collect();
            }
        }
    }
}
