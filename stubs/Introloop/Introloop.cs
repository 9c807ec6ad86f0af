// Stand-in for the Introloop asset: IntroloopPlayer keeps which IntroloopAudio plays and at what
// volume, and logs it. No sound is made.
using UnityEngine;

public class IntroloopAudio : Object
{
    float volume = 1f;
    public float Volume { get { return volume; } set { volume = Mathf.Clamp01(value); } }
}

public class IntroloopPlayer : MonoBehaviour
{
    static IntroloopPlayer instance;
    IntroloopAudio current;
    bool playing;

    /// <summary>The player singleton, made on first use as the asset does.</summary>
    public static IntroloopPlayer Instance
    {
        get
        {
            if (!instance) instance = new GameObject("IntroloopPlayer").AddComponent<IntroloopPlayer>();
            return instance;
        }
    }

    public IntroloopAudio Current { get { return playing ? current : null; } }
    public bool IsPlaying { get { return playing; } }

    public void PlayFade(IntroloopAudio audio, float fadeLengthSeconds = 0f)
    {
        if (audio == null)
        {
            Debug.LogWarning("Introloop: no audio to play");
            return;
        }
        current = audio;
        playing = true;
        Debug.Log("Introloop: playing " + audio.name + " at volume " + audio.Volume);
    }

    public void Stop()
    {
        if (playing) Debug.Log("Introloop: stopped " + current.name);
        playing = false;
    }
}
