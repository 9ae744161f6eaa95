/*
 * Plays one-shot sounds. A path such as "GameMusic/BallCollider" loads bundle gamemusic.ab and
 * asks it for "BallCollider". The single AudioSource is made when the first clip is found and is
 * kept across scene loads.
 */
using UnityEngine;

public class FightMusicManager : Singleton<FightMusicManager>
{
    private AudioSource audioSource;

    /// <summary>
    /// Plays the clip at path ("Bundle/clip") once at volume; a missing clip plays nothing.
    /// </summary>
    public void Play(string path, float volume)
    {
        string bundleName = StringHelper.GetSplitAB(path).StringToAB();
        APP.ABResources.LoadBundle(bundleName);
        AudioClip clip = GameObjectHelper.GetAssetInABPaths<AudioClip>(StringHelper.GetSplitAB(path), StringHelper.StringToSplit(path));
        if (clip == null)
        {
            return;
        }
        if (audioSource == null)
        {
            GameObject go = new GameObject("FightMusicManager");
            Object.DontDestroyOnLoad(go);
            audioSource = go.AddComponent<AudioSource>();
        }
        // Each call replaces the clip, so a new sound cuts off the one still playing.
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.Play();
    }
}
