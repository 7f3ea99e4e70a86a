/*
 * Declares no members, so the component adds no behaviour of its own.
 */
using UnityEngine;

public class TeleportBlockedIcon : MonoBehaviour
{
}
