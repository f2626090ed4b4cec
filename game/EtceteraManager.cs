/*
 * An empty subclass of Prime31.AbstractManager; it adds no members.
 */
using UnityEngine;


public class EtceteraManager : Prime31.AbstractManager
{
}
