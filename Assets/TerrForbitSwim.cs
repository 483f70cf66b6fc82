/*
 * Adds no members, so only its component type sets it apart from TerrBase.
 */
using UnityEngine;

public class TerrForbitSwim : TerrBase {
}
