/*
 * Empty abstract component base with no members of its own.
 */
using UnityEngine;

public abstract class LevelManagerBase : MonoBehaviour
{
}
