using UnityEngine;

/// <summary>
/// The game's wrapper for Everyplay video sharing; the game holds a reference to it and calls nothing
/// on it.
/// </summary>
public class EveryPlayManager : MonoBehaviour
{
}
