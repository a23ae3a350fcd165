/*
 * Switches the game to another scene in the background. SwitchToLevelAsyncly keeps its object
 * alive across the load and starts a coroutine. The coroutine frees bundles, atlases, fonts, the
 * alert panel and the menu or battle cache as the target needs, and prepares the cache the target
 * uses. It then loads the scene with activation held back and reports progress to
 * UserActivityStream in steps of ten percent. At the end it records the new level and destroys its
 * own object, so each object serves a single switch. Only the static currentSceneLevel outlives
 * it.
 */
using HA;
using ProjectAutumn;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainGameMono : MonoBehaviour {
    /// <summary>
    /// Set only after the load loop ends, so during a switch it still holds the previous level.
    /// </summary>
    public static GameSceneLevel currentSceneLevel;
    public void SwitchToLevelAsyncly(GameSceneLevel level) {
        //将System 脚本类同步挂载到场景上
        DontDestroyOnLoad(gameObject);
        // The coroutine runs on this object, so the object must survive the scene change that the
        // coroutine starts; it is destroyed at the end of loadLevelAsync.
        StartCoroutine(loadLevelAsync(level));
    }
    /// <summary>
    /// 异步场景切换
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    IEnumerator loadLevelAsync(GameSceneLevel level) {
        // The user-guide scene keeps the tower bundle, atlases, fonts and alert panel; every other
        // target releases them before loading.
        if (level != GameSceneLevel.MainGame_UserGuideScene) {
            if (MainSceneController.Instance != null) {
                if (MainSceneController.Instance.bundleTower != null) {
                    // Unload(true) also destroys objects already loaded from the bundle. The field
                    // is then cleared so nothing later reaches the unloaded bundle.
                    MainSceneController.Instance.bundleTower.Unload(true);
                    MainSceneController.Instance.bundleTower = null;//necessary
                }
            }
            KeepAtlas.GetInstance().UnloadAll();
            KeepFont.GetInstance().UnloadAll();
            if (UIAlert.uiPanelObj != null) {
                Destroy(UIAlert.uiPanelObj);
            }
        }
        AsyncOperation operation = null;
        // A level without a case leaves operation null, so nothing loads, but currentSceneLevel is
        // still set and the object is still destroyed.
        switch (level) {
            case GameSceneLevel.Game_Login:
                operation = SceneManager.LoadSceneAsync("Game_Login");
                break;
            case GameSceneLevel.Intro:
                operation = SceneManager.LoadSceneAsync("Intro");
                break;

            case GameSceneLevel.MainGame_UserGuideScene:
                KeepBattle.GetInstance().UnloadAll();
                operation = SceneManager.LoadSceneAsync("MainGame_UserGuideScene");
                break;
            case GameSceneLevel.MainGameScene: {
                    KeepBattle.GetInstance().UnloadAll();
                    // Battle assets are freed first, and the menu cache's StartDown coroutine must
                    // finish before the scene load begins.
                    yield return StartCoroutine(KeepMenu.GetInstance().StartDown());
                    operation = SceneManager.LoadSceneAsync("MainGameScene");
                }
                break;
            case GameSceneLevel.Game_LinkMatch:
            // Both link-match levels and Game_PVP below load the same DestinyBattle scene. Each
            // frees the menu cache and waits for the battle cache's StartDown first.
            case GameSceneLevel.Game_LinkMatch_UserGuide_v2: {
                    KeepMenu.GetInstance().UnloadAll();
                    yield return StartCoroutine(KeepBattle.GetInstance().StartDown());
                    operation = SceneManager.LoadSceneAsync("DestinyBattle");
                }
                break;
            case GameSceneLevel.Game_PVP: {
                    KeepMenu.GetInstance().UnloadAll();
                    yield return StartCoroutine(KeepBattle.GetInstance().StartDown());
                    operation = SceneManager.LoadSceneAsync("DestinyBattle");
                    break;
                }
            case GameSceneLevel.Game_GuildRaid: {
                    KeepMenu.GetInstance().UnloadAll();
                    yield return StartCoroutine(KeepBattle.GetInstance().StartDown());
                    operation = SceneManager.LoadSceneAsync("Game_GuildRaid");
                    break;
                }
        }
        if (operation != null) {
            // With activation held back, Unity stops reporting progress at 0.9, so activation is
            // allowed by hand once that point is seen.
            operation.allowSceneActivation = false;
            var lastProgress = 0;
            UserActivityStream.Instance.UpdateLoading(level.ToString(), 0);
            bool loadReady = false;
            while (!operation.isDone) {
                yield return null;
                // Example: progress 0.37 gives 37. Since 37 > 0 + 10, lastProgress becomes 30 and
                // 30 is reported. The next report needs more than 40, so 41 reports 40.
                var progress = Mathf.RoundToInt(operation.progress * 100);

                // loadReady lets this branch run once. The 100 report is sent when activation is
                // allowed, not when isDone turns true.
                if (operation.progress >= 0.9f && !loadReady) {
                    loadReady = true;
                    operation.allowSceneActivation = true;
                    UserActivityStream.Instance.UpdateLoading(level.ToString(), 100);
                } else if (progress > lastProgress + 10) {
                    lastProgress = (progress / 10) * 10;
                    UserActivityStream.Instance.UpdateLoading(level.ToString(), lastProgress);
                }
            }
        }

        currentSceneLevel = level;

        // The loading screen is closed here only for the main scene while the tutorial is
        // unfinished.
        if (currentSceneLevel == GameSceneLevel.MainGameScene && TutorialManager.CurrentTutorial.CurrentTutorialStep() != TutorialStepID.Ended) {
            SceneLoading.Close();
        }
        Destroy(gameObject);
    }
}
