/*
 * Shows asset download progress from an AssetsDownloader. Show resets state and enables the
 * component. Update polls the downloader each frame to fill the bars and the label. When
 * downloading stops, Update hides the widgets once, then either closes the object or shows the
 * button, and disables itself.
 */
using System;
using System.Collections;
using UnityEngine;

public class DownloadDisplay : MonoBehaviour {

	public AssetsDownloader downloader;
	public GameObject bar;
	public UILabel label;
	public UIProgressBar progress;
  public UIProgressBar progressFile;
	public GameObject button;

  public bool closeWhenDone;
  public bool done;

  public int zip;
  public int unzip;
  public bool isUnzip;
  public Spine.Unity.SkeletonAnimation loadSpine;

	public void Show (bool show = true) {
    bar.SetActive(show);
    label.gameObject.SetActive(show && !isUnzip);
    progress.gameObject.SetActive(show && !isUnzip);
    // The per-file bar appears only in two-bar mode, and only when neither one-bar-per-file nor
    // multi-download mode is on.
    progressFile.gameObject.SetActive(show && !isUnzip && Config.dlTwoBar && !Config.dlOneBarOneFile && Config.dlMulti <= 0);
		if (button != null) {
			button.SetActive(false);
    }
    gameObject.SetActive(show);

    closeWhenDone = Config.dlSelfClose;
    // Milestone flags reset only when the component was disabled, meaning the previous run
    // finished. A repeat Show during a download keeps the milestones already sent.
    if (!enabled) {
			log10 = false;
			log50 = false;
			log90 = false;
			log100 = false;
    }
    done = false;
    enabled = true;
  }
  bool log10;
  bool log50;
  bool log90;
  bool log100;

  void Update () {
		if (downloader.downloading) {
			if (Config.dlInPercent) {
        if (Config.dlMulti > 0) {
          progress.value = downloader.percent;
        } else if(Config.dlOneBarOneFile) { 
          progress.value = downloader.percentFile;
        } else {
          progress.value = downloader.percent;
          progressFile.value = downloader.percentFile;
        }
        var nguiLocalize = label.GetComponent<UILocalize>();
        // percent is a 0–1 fraction scaled to a percentage, so 0.4567 shows as "Downloading...
        // 45.67%" with the fallback format.
        var localizeFormat = nguiLocalize != null ? nguiLocalize.GetLocalize() : "Downloading... {0:0.00}%";
        label.text = string.Format(localizeFormat, downloader.percent * 100);
			} else {
        // zip and unzip add extra steps to the count, and the +1 counts the file in progress. For
        // example, needDownload 10, zip 2, downloaded 4 and unzip 1 give min(6, 12) = 6, so the
        // label reads "6/12" and the multi-mode bar shows 0.5.
        int needDownload = downloader.needDownload + zip;
				int downloaded = Mathf.Min((downloader.downloaded + 1 + unzip), needDownload);
        if (Config.dlMulti > 0) {
          progress.value = Mathf.Clamp01((float)downloaded / needDownload);
        } else if(Config.dlOneBarOneFile) { 
          progress.value = downloader.percentFile;
        } else {
          progress.value = downloader.percent;
          progressFile.value = downloader.percentFile;
        }
        var nguiLocalize = label.GetComponent<UILocalize>();
        if (nguiLocalize != null) nguiLocalize.GetLocalize();
				label.text = string.Format("Downloading... {0}/{1}", downloaded, needDownload);
			}
		} else {
			if (!done) {
				bar.SetActive(false);
        label.gameObject.SetActive(false);
        progress.gameObject.SetActive(false);
        progressFile.gameObject.SetActive(false);
        if (closeWhenDone) {
          gameObject.SetActive(false);
        } else if(button != null) {
          button.SetActive(true);
        }
        done = true;
        enabled = false;
			}
		}
	}

  /// <summary>
  /// Each threshold is sent at most once until Show resets the flags. A single call with p = 1
  /// sends 10, 50, 90 and 100 in that order.
  /// </summary>
  public void ClientLog(float p) {
    Action<string> onEnter = (string percent) => {
      var data = new Hashtable();
      data["e"] = "dl_assets";
      data["percent"] = percent;
      APIRequest.APICall(APIPath.ClientLog, NetworkHandler.HTTP_METHOD_GET, data);  
    };
    if (!log10 && p.CompareTo(0.1f) >= 0) {
      log10 = true;
      onEnter("10");
    }
    if (!log50 && p.CompareTo(0.5f) >= 0) {
      log50 = true;
      onEnter("50");
    }
    if (!log90 && p.CompareTo(0.9f) >= 0) {
      log90 = true;
      onEnter("90");
    }
    if (!log100 && p.CompareTo(1f) >= 0) {
      log100 = true;
      onEnter("100");
    }
  }

  public void OnClick_Close() {
    gameObject.SetActive(false);
  }
}
