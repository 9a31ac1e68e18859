/*
 * Serializable data component with no behavior, holding an obstacle's id, type, height, positions,
 * transforms and per-level counts.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Obstacle : MonoBehaviour
{
    public int id;
    public ObstacleType type;
    public int height;
    public int leftPos;
    public int rightPos;
    public List<Transform> lastDots;
    public CountInLevel[] countInLevel;
}
