// Stand-in for EasyMovieTexture's video player component (MediaPlayerCtrl): it decodes and shows nothing. A video
// file found under Application.streamingAssetsPath loads (ready) and, once played, ends on the next frame; a
// missing one fails to load with an error, so the splash screens always go on.
using System;
using System.IO;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE
    {
        NOT_READY,
        READY,
        PLAYING,
        STOPPED,
        END,
        ERROR
    }

    public enum MEDIAPLAYER_ERROR
    {
        MEDIA_ERROR_UNKNOWN
    }

    public Action OnReady;
    public Action OnEnd;
    public Action<MEDIAPLAYER_ERROR, MEDIAPLAYER_ERROR> OnVideoError;

    private MEDIAPLAYER_STATE m_State = MEDIAPLAYER_STATE.NOT_READY;
    private float m_Volume = 1f;

    public MEDIAPLAYER_STATE GetCurrentState()
    {
        return m_State;
    }

    public void Load(string strFileName)
    {
        if (File.Exists(Path.Combine(Application.streamingAssetsPath, strFileName)))
        {
            m_State = MEDIAPLAYER_STATE.READY;
            OnReady?.Invoke();
        }
        else
        {
            m_State = MEDIAPLAYER_STATE.ERROR;
            OnVideoError?.Invoke(MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN, MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN);
        }
    }

    public void Play()
    {
        if (m_State == MEDIAPLAYER_STATE.READY || m_State == MEDIAPLAYER_STATE.STOPPED)
            m_State = MEDIAPLAYER_STATE.PLAYING;
    }

    public void Stop()
    {
        if (m_State == MEDIAPLAYER_STATE.PLAYING)
            m_State = MEDIAPLAYER_STATE.STOPPED;
    }

    public void UnLoad()
    {
        m_State = MEDIAPLAYER_STATE.NOT_READY;
    }

    public void SetVolume(float fVolume)
    {
        m_Volume = fVolume;
    }

    public void DeleteVideoTexture()
    {
    }

    private void Update()
    {
        if (m_State != MEDIAPLAYER_STATE.PLAYING) return;
        m_State = MEDIAPLAYER_STATE.END;
        OnEnd?.Invoke();
    }
}
