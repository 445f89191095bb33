/*
 * Declares an empty MonoBehaviour component that has no fields or behavior.
 */
using UnityEngine;

public class ChromeStore : MonoBehaviour 
{
}
