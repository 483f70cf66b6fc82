/*
 * Terrain type that adds only a confusion effect duration, defaulting to 3.0, for other code to
 * read.
 */
using UnityEngine;

public class TrapConfusion : TerrBase
{
    public float m_fEffectTime = 3.0f;
}
