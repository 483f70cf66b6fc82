// 音效id, 都是 configs/Sound 的行id

public enum eSoundEffect
{
    E_EFFECT_BIRD_HIT = 35,
    E_EFFECT_BOSSBIRD_SKILL_1 = 36,
    E_EFFECT_BIRD_DIE = 37,
}

public enum eAudioEffectDefine
{
    UI_CHANGE_PANEL = 67,
}

/// <summary>
/// E_AUDIOEFFECT is nested, so callers write AudioTableDefine.E_AUDIOEFFECT.HITBOX.
/// </summary>
public class AudioTableDefine
{
    public enum E_AUDIOEFFECT
    {
        HITBOMB = 59,
        HITBOX = 60,
    }
}

/// <summary>
/// These are plain int constants rather than an enum, so they pass as ids with no cast.
/// </summary>
public static class EffectType
{
    public const int EFFECT_WARN_TIP = 65;
    public const int EFFECT_CHUSHENG_B = 66;
    public const int EFFECT_BTN_START = 69;
}
