/*
 * Adds nothing to InteractableItem; all behaviour is inherited.
 */
using UnityEngine;

public class RocketEndButton : InteractableItem
{
}
