/*
 * Declares four public enums: lens flare style, tweak mode, HDR bloom mode, and screen blend mode.
 */
using UnityEngine;


namespace UnityStandardAssets.ImageEffects
{
    public enum LensflareStyle34
    {
        Ghosting = 0,
        Anamorphic = 1,
        Combined = 2,
    }

    public enum TweakMode34
    {
        Basic = 0,
        Complex = 1,
    }

    public enum HDRBloomMode
    {
        /// <summary>
        /// Auto, On and Off choose how HDR is handled for bloom.
        /// </summary>
        Auto = 0,
        On = 1,
        Off = 2,
    }

    public enum BloomScreenBlendMode
    {
        Screen = 0,
        Add = 1,
    }
}
