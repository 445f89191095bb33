/*
 * Serializable data for a camera move: the target transform, a speed in units per second, and a
 * delay value.
 */
using UnityEngine;

[System.Serializable]
public class Transition {
    public Transform transformTo;
    public float velocity;
    public float animateInDelay;
}
