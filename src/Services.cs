using System;
using UnityEngine;

public class AudioUIController : MonoBehaviour
{
    private static AudioUIController instance;
    private AudioSource music, effects;

    public static AudioUIController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Service.Create<AudioUIController>();
                instance.music = instance.gameObject.AddComponent<AudioSource>();
                instance.effects = instance.gameObject.AddComponent<AudioSource>();
            }
            return instance;
        }
    }

    public void PlayMusic(BackgroundMusicCategory c, float volume)
    {
        music.clip = Resources.Load<AudioClip>("Audio/" + c);
        music.loop = true;
        music.volume = volume;
        music.Play();
    }

    public void PlaySoundEffect(SoundEffectType t)
    {
        if (GlobalManager.getUserData().IsSound == 1)
        {
            effects.PlayOneShot(Resources.Load<AudioClip>("Audio/" + t));
        }
    }
}

// Stand-in for the ad service: every ad is ready at once.
public class AdvertisementController : MonoBehaviour
{
    private static AdvertisementController instance;

    public static AdvertisementController ADC
    {
        get
        {
            if (instance == null)
            {
                instance = Service.Create<AdvertisementController>();
            }
            return instance;
        }
    }

    public void LoadAdvertisementDisplay(AdvertisingCategory c, Action onLoaded)
    {
        onLoaded();
    }
}

public class NetWorkSend : MonoBehaviour
{
    private static NetWorkSend instance;
    private FPB fpb;

    public static NetWorkSend Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Service.Create<NetWorkSend>();
            }
            return instance;
        }
    }

    //等待弹窗
    public FPB FanHuiFPB()
    {
        if (fpb == null)
        {
            var go = new GameObject("FPB");
            go.transform.SetParent(transform, false);
            fpb = go.AddComponent<FPB>();
        }
        return fpb;
    }
}

//等待弹窗，显示时遮挡屏幕
public class FPB : MonoBehaviour
{
    public void Close(bool immediately)
    {
        gameObject.SetActive(false);
    }
}

//常驻服务：首次使用时创建，跨场景保留（各服务之间的Awake顺序不定）
public static class Service
{
    public static T Create<T>() where T : MonoBehaviour
    {
        var go = new GameObject(typeof(T).Name);
        UnityEngine.Object.DontDestroyOnLoad(go);
        return go.AddComponent<T>();
    }
}
