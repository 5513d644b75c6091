/*
 * Wraps a private dictionary from asset name to pack short name; the class declares nothing else.
 */
using System.Collections.Generic;
using SolroRel.Utils;
using UnityEngine;

namespace SolroRel.ABSystem.Model
{

    /// <summary>
    /// key ： asset name
    /// value:  ab short name
    /// </summary>
    public class AssetToAssetBundleMap
    {
        private Dictionary<string, string> _map = new Dictionary<string, string>();
    }
}
