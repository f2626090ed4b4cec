/*
 * Two enum values, Flush as 0 and Add as 1, by declaration order.
 */
using UnityEngine;

public enum TTSQueueMode
{
	Flush,
	Add,
}
