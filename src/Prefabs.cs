/*
 * CreatePrefabs has an empty body, so calling it creates or registers no prefabs.
 */
using DBZUtils;
using R2API;
using UnityEngine;
using RoR2;
using UnityEngine.Networking;

namespace ZBroly
{
	internal class Prefabs
	{
        internal static void CreatePrefabs()
        {
        }
    }
}
