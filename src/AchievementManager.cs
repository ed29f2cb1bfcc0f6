using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZenmeNix;

/// <summary>
/// Keeps the progress of each achievement in StorageProperty.achievementsComplete (by index in
/// achievements) and reports an achievement to the social service when its target is reached. What
/// could not be sent (not signed in) waits in StorageProperty.failToSendAchievements for
/// TryAgainSend.
/// </summary>
public class AchievementManager : MonoBehaviour
{
    [Serializable]
    public class AchievementDetail
    {
        /// <summary>
        /// The name the game sets it by; several achievements of one group share it.
        /// </summary>
        public string name;
        /// <summary>
        /// The id at the social service.
        /// </summary>
        public string id;
        public double target;
    }

    public AchievementDetail[] achievements;

    public string leaderboardId = string.Empty;

    /// <summary>
    /// The best score reported in this session; a lower one is not sent again.
    /// </summary>
    private long _bestScore = -1;

    public void SetAchievement(string name, int value)
    {
        SetAchievement(name, (float)value);
    }

    /// <summary>
    /// Progress only grows: a lower value than the kept one is ignored. A change is saved, as the
    /// callers set achievements after their save.
    /// </summary>
    public void SetAchievement(string name, float value)
    {
        bool changed = false;
        for (int i = 0; i < achievements.Length; i++)
        {
            if (achievements[i].name == name && value > _GetProgress(i))
            {
                _SetProgress(i, value);
                changed = true;
            }
        }
        if (changed)
        {
            Reference.storage.Save();
        }
    }

    public void IncAchievement(string name, int count)
    {
        for (int i = 0; i < achievements.Length; i++)
        {
            if (achievements[i].name == name)
            {
                _SetProgress(i, _GetProgress(i) + count);
            }
        }
    }

    /// <summary>
    /// Sends a run's score to the leaderboard when signed in and higher than the last one sent.
    /// </summary>
    public void ReportScore(int score)
    {
        if (!SocialPlugin.Init)
        {
            D.Log("[AchievementManager] Not signed in, score not reported: " + score);
            return;
        }
        if (score > _bestScore)
        {
            _bestScore = score;
            Social.ReportScore(score, leaderboardId, success => D.Log("[AchievementManager] Score " + score + " reported: " + success));
        }
    }

    /// <summary>
    /// Sends again what failed before; what fails again stays kept.
    /// </summary>
    public void TryAgainSend()
    {
        StorageProperty storage = Reference.storage;
        if (storage == null || storage.failToSendAchievements == null || storage.failToSendAchievements.Length == 0)
        {
            return;
        }
        string[] ids = storage.failToSendAchievements;
        storage.failToSendAchievements = new string[0];
        foreach (string id in ids)
        {
            _Send(id);
        }
        storage.Save();
    }

    private double _GetProgress(int index)
    {
        double[] complete = Reference.storage != null ? Reference.storage.achievementsComplete : null;
        return complete != null && index < complete.Length ? complete[index] : 0d;
    }

    /// <summary>
    /// Reaching the target for the first time sends the achievement.
    /// </summary>
    private void _SetProgress(int index, double value)
    {
        StorageProperty storage = Reference.storage;
        if (storage == null)
        {
            return;
        }
        double old = _GetProgress(index);
        double[] complete = storage.achievementsComplete ?? new double[0];
        if (complete.Length < achievements.Length)
        {
            Array.Resize(ref complete, achievements.Length);
        }
        complete[index] = value;
        storage.achievementsComplete = complete;

        AchievementDetail detail = achievements[index];
        if (old < detail.target && value >= detail.target)
        {
            D.Log("[AchievementManager] Achievement reached: " + detail.name + " " + detail.id);
            _Send(detail.id);
        }
    }

    private void _Send(string id)
    {
        if (SocialPlugin.Init)
        {
            SocialPlugin.Instance.ReportProgress(id, 100);
        }
        else
        {
            StorageProperty storage = Reference.storage;
            List<string> fails = storage.failToSendAchievements == null ? new List<string>() : storage.failToSendAchievements.ToList();
            if (!fails.Contains(id))
            {
                fails.Add(id);
            }
            storage.failToSendAchievements = fails.ToArray();
        }
    }
}
