using System.Reflection;
using UnityEngine;

namespace ZBroly
{
    internal class Assets
    {
        internal static AssetBundle MainAssetBundle;

        /// <summary>
        /// Loads the asset bundle embedded in the mod, "ZBroly.zbroly", which every LoadAsset call reads.
        /// </summary>
        internal static void PopulateAssets()
        {
            using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ZBroly.zbroly"))
            {
                MainAssetBundle = AssetBundle.LoadFromStream(assetStream);
            }
        }
    }
}
