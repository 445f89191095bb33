using UnityEngine;

/// <summary>
/// Base of the scripts whose public functions the level editor's Buttons call by name.
/// </summary>
public class UghPublisher : MonoBehaviour
{
}
