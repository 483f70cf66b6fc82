/*
 * Terrain type holding a slow rate of 0.8 and an effect duration of 3.0 by default, for other code
 * to read.
 */
using UnityEngine;

public class TrapSlow : TerrBase
{
    public float m_fSlowRate = 0.8f;
    public float m_fEffectTime = 3.0f;
}
