/*
 * Plays a companion's story lines for one episode or ending key, looping through them until
 * stopped. PlayEpisode or PlayFinishing first calls Stop and then starts PlayStory as a coroutine.
 * PlayStory reads how many lines the key holds and picks the next index through
 * GetNextConversation. It types the line into the chat label one character every 0.055 s, waits 5
 * s, then runs itself again. lastConversationIndex carries the position between rounds, and Stop
 * resets it to -1 so each new key starts at its first line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EpisodeDialogPlayer : MonoBehaviour
{
    public UILabel dialogNameLabel;
    public UILabel dialogChatLabel;
    int lastConversationIndex;
    private string currentEpisode;
    public string currentCompanion;
    private int mainEpisode;
    private bool interrupt;
    private Coroutine co;
    void Start()
    {
        interrupt = false;
        // Stays 1 until PlayEpisode runs, so PlayFinishing called first picks "finishing_1".
        mainEpisode = 1;
        if (dialogNameLabel != null)
        {
            dialogNameLabel.text = "";
        }
        dialogChatLabel.text = "";
    }

    public void PlayEpisode(int episodeId)
    {
        Stop();
        // Each main episode has three sub-episodes: id 4 gives 4/3+1 = 2 and 4%3+1 = 2, so
        // "episode_2_2"; id 0 gives "episode_1_1".
        mainEpisode = episodeId / 3 + 1;
        int subEpisode = episodeId % 3 + 1;
        currentEpisode = string.Format("episode_{0}_{1}", mainEpisode, subEpisode);
        co = StartCoroutine(PlayStory());
        interrupt = true;
    }

    public void PlayFinishing()
    {
        Stop();
        if (mainEpisode == 2)
        {
            currentEpisode = "finishing_2";
        }
        else
        {
            currentEpisode = "finishing_1";
        }
        co = StartCoroutine(PlayStory());
        interrupt = true;
    }

    public void Stop()
    {
        // With -1, GetNextConversation returns index 0 on the next round.
        lastConversationIndex = -1;

        // Ends typing, waits and the self-repeating PlayStory chain in one call.
        StopAllCoroutines();

        dialogChatLabel.text = "";
    }

    private int GetRandomConversation(int lastConversation, int numConversations)
    {
        int randomConversation = UnityEngine.Random.Range(0, numConversations) + 1;
        while (lastConversationIndex == randomConversation && numConversations > 1)
        {
            randomConversation = UnityEngine.Random.Range(0, numConversations) + 1;
        }

        return randomConversation;
    }

    private int GetNextConversation(int lastConversation, int numConversations)
    {
        // Steps forward one index and wraps to 0 after the last: with 3 lines, -1 gives 0, then 1,
        // then 2, and 2 gives 0 because 2+1 equals the count.
        int max = Math.Max(lastConversation + 1, 0);
        if (max > numConversations + 1)
        {
            max = 0;
        }

        if (lastConversation + 1 == numConversations)
        {
            return 0;
        }
        return max;
    }

    IEnumerator PlayStory()
    {
        if (currentEpisode == null)
        {
            yield break;
        }

        if (!CompanionManager.Instance.CompanionSettings.ContainsKey(currentCompanion))
        {
            yield break;
        }

        int numConversation = CompanionSettingHelper.GetNumConversation(currentEpisode, currentCompanion);
        // With no lines, the coroutine ends instead of looping.
        if (numConversation == 0)
        {
            yield break;
        }

        int conversation = GetNextConversation(lastConversationIndex, numConversation);

        string chat = "";
        string soundFile = "";
        CompanionSettingHelper.GetConversation(currentEpisode, currentCompanion, conversation,
            ref chat, ref soundFile);
        while (chat == null && numConversation >= 1)
        {
            lastConversationIndex = conversation;
            conversation = GetNextConversation(lastConversationIndex, numConversation);
            CompanionSettingHelper.GetConversation(currentEpisode, currentCompanion, conversation,
               ref chat, ref soundFile);
        }

        lastConversationIndex = conversation;
        chat = chat.ReplaceNewLine();
        dialogChatLabel.text = "";
        // Cuts any voice still playing from the previous line.
        if (SoundManger.Instance.voiceSource != null)
        {
            SoundManger.Instance.StopVoice();
        }

        if (dialogNameLabel != null)
        {
            dialogNameLabel.text = CompanionManager.Instance.CompanionSettings[currentCompanion].name;
        }

        foreach (var word in chat)
        {
            dialogChatLabel.text += word;
            yield return new WaitForSeconds(0.055f);
        }

        yield return new WaitForSeconds(5);
        // Runs the next round as a nested coroutine, so lines keep cycling until Stop or another
        // Play call.
        yield return PlayStory();
       
    }
}
