/*
 * Has no members, so the player loop finds nothing to call on it.
 */
using UnityEngine;

public class SlotsServerRequest : MonoBehaviour {
}
