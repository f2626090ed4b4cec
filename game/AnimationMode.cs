/*
 * Lists three enum values: Once, Loop and PingPong, numbered 0 to 2.
 */
using UnityEngine;

public enum AnimationMode
{
	Once,
	Loop,
	PingPong
}
