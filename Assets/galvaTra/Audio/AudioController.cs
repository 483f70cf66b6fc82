/*
 * A single persistent audio player for background music, stage ambience, a looping move sound and
 * short effects. Awake keeps the first instance across scene loads and reads the saved on/off
 * state. Start finds the Bg, Ambient, Move and Effect child sources, so the play methods rely on
 * Start having run. Every clip goes through getAudioClip, which builds a Resources path from the
 * name and kind and caches loaded clips by that path. Effects play on the first idle source of the
 * Effect child, and a battle flag makes ordinary background requests play the boss track until
 * PreCacheAudioRes clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace galvaTra.Audio
{
    public class AudioController : MonoBehaviour
    {
        // 音效id (configs/Sound 的行id)
        public static class eAudioItem
        {
            public const int E_SOUND_08 = 8, E_SOUND_09 = 9, E_SOUND_10 = 10, E_SOUND_17 = 17, E_SOUND_18 = 18, E_SOUND_19 = 19,
                E_SOUND_20 = 20, E_SOUND_21 = 21, E_SOUND_22 = 22, E_SOUND_23 = 23, E_SOUND_25 = 25, E_SOUND_26 = 26,
                E_SOUND_27 = 27, E_SOUND_32 = 32, E_SOUND_34 = 34;
        }

        // constant
        const string m_strBattleMusic = "Bossbgm";
        const string m_strBgMusic = "TYbgm";

        /// <summary>
        /// Set by Awake, or by GetInstance if an instance is asked for first.
        /// </summary>
        private static AudioController instance = null;
        private Transform m_trans;

        private AudioSource m_asBg;
        private AudioSource m_asAmbient;
        private AudioSource m_asMoveEffect;
        /// <summary>
        /// Every AudioSource on the Effect child, used as a pool by PlayEffect.
        /// </summary>
        private AudioSource[] m_asEffectArr;

        public static AudioController GetInstance()
        {
            if (AudioController.instance == null)
            {
                // The scene's object, when asked for before its Awake has run.
                AudioController.instance = FindObjectOfType<AudioController>();
            }

            return AudioController.instance;
        }

        private enum eAudioType
        {
            E_BG = 0,
            E_AMBIENT = 1,
            E_EFFECT = 2,
        }

        /// <summary>
        /// Loaded clips keyed by full resource path. Failed loads are not stored, so they are tried
        /// again and logged on each request.
        /// </summary>
        private Dictionary<string, AudioClip> m_dictCacheAudio = new Dictionary<string, AudioClip>();

        private bool m_bIsOpen = true;
        private bool m_bInBattle = false;
        /// <summary>
        /// Setting this also saves 1 or 0 in PlayerPrefs, which Awake reads back with 1 as the
        /// default.
        /// </summary>
        public bool AudioOpen { get { return m_bIsOpen; }
            set 
            { 
                m_bIsOpen = value;
                PlayerPrefs.SetInt(GlobalDefine.DATA_AUDIO_STATE, m_bIsOpen ? 1 : 0);
            } 
        }
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            // A second instance from a later scene destroys itself, so only the first one keeps
            // playing.
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
            }
            else
            {
                instance = this;
            }

            m_bIsOpen = PlayerPrefs.GetInt(GlobalDefine.DATA_AUDIO_STATE, 1) == 1 ? true : false;
        }

        // Use this for initialization
        void Start()
        {
            m_trans = this.transform;

            m_asBg = m_trans.Find("Bg").GetComponent<AudioSource>();
            m_asAmbient = m_trans.Find("Ambient").GetComponent<AudioSource>();
            m_asMoveEffect = m_trans.Find("Move").GetComponent<AudioSource>();
            m_asEffectArr = m_trans.Find("Effect").GetComponents<AudioSource>();

            // Loads the boss track into the cache ahead of use.
            getAudioClip(m_strBattleMusic, eAudioType.E_BG);
        }

        private string getFullPath(string strResName, eAudioType eType)
        {
            string strPath = "audioclip/";

            // Background clips sit directly under audioclip/, for example audioclip/Bossbgm;
            // ambience and effects use the Ambient/ and Yinxiao/ subfolders.
            if (eType == eAudioType.E_AMBIENT) strPath += "Ambient/";
            else if (eType == eAudioType.E_EFFECT) strPath += "Yinxiao/";

            return strPath + strResName;
        }

        /// <summary>
        /// Returns null when the clip cannot be loaded; the callers that play check for this and
        /// skip playback.
        /// </summary>
        private AudioClip getAudioClip(string strResName, eAudioType eType)
        {
            string strPath = getFullPath(strResName, eType);

            AudioClip acRes = null;

            if (m_dictCacheAudio.ContainsKey(strPath))
            {
                acRes = m_dictCacheAudio[strPath];
            }
            else
            {
                acRes = Resources.Load(strPath, typeof(AudioClip)) as AudioClip;
                if (acRes != null) m_dictCacheAudio.Add(strPath, acRes);
                else Debug.LogError("load audioclip fail:" + strPath);
            }

            return acRes;
        }

        public void PreCacheAudioRes()
        {
            // Clears the battle flag, so the next PlayBgMusic plays the ordinary track.
            m_bInBattle = false;
            getAudioClip(m_strBgMusic, eAudioType.E_BG);
            getAudioClip(m_strBattleMusic, eAudioType.E_BG);
            getAudioClip(getCurStageAmbientResName(), eAudioType.E_AMBIENT);

            SoundDataMgr.SoundData sdata = SoundDataMgr.GetInstance().GetSoundData(68);
            if (sdata != null)
            {
                getAudioClip(sdata.resName, eAudioType.E_EFFECT);
            }
        }

        public void PlayBattleBgMusic()
        {
            m_bInBattle = true;
            AudioClip acBgBackend = getAudioClip(m_strBattleMusic, eAudioType.E_BG);
            if (acBgBackend != null)
            {
                m_asBg.clip = acBgBackend;
                m_asBg.volume = 1;
                // With audio off the clip is still assigned, so a later Play on this source uses
                // it.
                if (AudioOpen == false) return;
                m_asBg.Play();
            }
        }

        public void PlayBgMusic()
        {
            // While the battle flag is set, ordinary background requests keep the boss track.
            if (m_bInBattle)
            {
                PlayBattleBgMusic();
                return;
            }

            AudioClip acBgBackend = getAudioClip(m_strBgMusic, eAudioType.E_BG);
            if (acBgBackend != null)
            {
                m_asBg.clip = acBgBackend;
                m_asBg.volume = 1;
                if (AudioOpen == false) return;
                m_asBg.Play();
            }
        }

        public void ResumeMusic()
        {
            // Only music and ambience resume; the move sound was stopped, not paused.
            m_asBg.UnPause();
            m_asAmbient.UnPause();
        }

        public void PauseMusic()
        {
            m_asAmbient.Pause();
            m_asBg.Pause();
            m_asMoveEffect.Stop();
        }

        IEnumerator fadeBgMusic(float fTargetVolume)
        {
            // Fades in 30 equal per-frame steps, for example from 1 to 0.4 by 0.02 a frame, then
            // sets the exact target. A target above the current volume gives a negative step, so
            // this also fades up.
            float delta = (m_asBg.volume - fTargetVolume) / 30;

            for (int i = 0; i < 30; i++)
            {
                m_asBg.volume -= delta;
                yield return null;
            }
            m_asBg.volume = fTargetVolume;
        }

        public void FadeOutBgMusic(float fTargetVolume)
        {
            StartCoroutine("fadeBgMusic", fTargetVolume);
        }

        public void StopAll()
        {
            m_asAmbient.Stop();
            m_asBg.Stop();
            m_asMoveEffect.Stop();

            // Stops every pooled effect source too. The move source stays enabled, so
            // PlayMoveSound keeps ignoring calls until StopMoveSound runs.
            for (int i = 0; i < m_asEffectArr.Length; i++)
            {
                m_asEffectArr[i].Stop();
            }
        }

        private string getCurStageAmbientResName()
        {
            // Maps stage ids 1 to 17 to ambience names; any other id gives an empty name.
            int curLevel = PlayerDataMgr.GetInstance().CurStageId;
            string strRes = "";

            switch (curLevel)
            {
                case 1:
                case 5:
                case 7:
                case 13:
                case 14:
                    strRes = "woods";
                    break;
                case 2:
                case 12:
                    strRes = "water";
                    break;
                case 3:
                case 11:
                case 15:
                    strRes = "cave";
                    break;
                case 4:
                case 9:
                    strRes = "bamboo";
                    break;
                case 6:
                    strRes = "sea";
                    break;
                case 8:
                case 16:
                case 17:
                    strRes = "town";
                    break;
                case 10:
                    strRes = "cliff";
                    break;
            }

            return strRes;
        }

        public void PlayAmbientMusic()
        {
            AudioClip ac = getAudioClip(getCurStageAmbientResName(), eAudioType.E_AMBIENT);
            if (ac != null)
            {
                m_asAmbient.clip = ac;
                if (AudioOpen == false) return;
                m_asAmbient.Play();
            }
        }

        public void PlayMoveSound(int nSoundId)
        {
            if (AudioOpen == false) return;

            // The enabled flag marks the move sound as playing: while it is on, further calls are
            // ignored. StopMoveSound turns it off, which also stops playback.
            if (m_asMoveEffect.enabled == false)
            {
                SoundDataMgr.SoundData sdata = SoundDataMgr.GetInstance().GetSoundData(nSoundId);
                if (sdata != null)
                {
                    AudioClip ac = getAudioClip(sdata.resName, eAudioType.E_EFFECT);
                    if (ac != null)
                    {
                        m_asMoveEffect.enabled = true;
                        m_asMoveEffect.clip = ac;
                        m_asMoveEffect.Play();
                    }
                }
            }
        }

        public void StopMoveSound()
        {
            m_asMoveEffect.enabled = false;
        }

        public float m_fMaxEffectSpace = 22.0f;
        /// <summary>
        /// Volume falls linearly with x/y distance to the player, and z is ignored. At or beyond
        /// m_fMaxEffectSpace nothing plays; at 11 units with the default 22, the rate is 0.5; at
        /// the player's x and y it is 1.
        /// </summary>
        public void PlayEffectSpace(int nSoundId, Vector3 v3Pos)
        {
            // Without a player object, no sound plays.
            GameObject obj = PlayerDataMgr.GetInstance().m_ObjPlayer;
            if (obj != null)
            {
                float xx = obj.transform.position.x - v3Pos.x;
                float yy = obj.transform.position.y - v3Pos.y;

                float distance = Mathf.Sqrt(xx * xx + yy * yy);
                if (distance < m_fMaxEffectSpace)
                {
                    PlayEffect(nSoundId, 1.0f - distance / m_fMaxEffectSpace);
                }
            }
        }

        public void PlayEffect(int nSoundId, float fVolumeRate = 1.0f)
        {
            if (AudioOpen == false) return;

            SoundDataMgr.SoundData sdata = SoundDataMgr.GetInstance().GetSoundData(nSoundId);
            if (sdata != null)
            {
                AudioClip ac = getAudioClip(sdata.resName, eAudioType.E_EFFECT);
                if (ac != null)
                {
                    // Takes the first source that is not playing; if all are busy, the effect is
                    // dropped.
                    for (int i = 0; i < m_asEffectArr.Length; i++)
                    {
                        if (m_asEffectArr[i].isPlaying) continue;
                        m_asEffectArr[i].clip = ac;
                        m_asEffectArr[i].PlayDelayed(sdata.delay);
                        // Row volume scaled by the caller's rate, such as the distance rate from
                        // PlayEffectSpace.
                        m_asEffectArr[i].volume = sdata.volume * fVolumeRate;
                        if (sdata.delay == 0) m_asEffectArr[i].Play();
                        else m_asEffectArr[i].PlayDelayed(sdata.delay);
                        return;
                    }
                }
            }
        }
    }

}
