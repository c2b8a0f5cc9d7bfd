/*
 * Empty internal MonoBehaviour; attaching it adds no behaviour of its own.
 */
using UnityEngine;

internal class SteamManager : MonoBehaviour
{
}
