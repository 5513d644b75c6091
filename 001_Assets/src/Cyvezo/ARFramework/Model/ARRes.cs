/*
 * Describes an AR resource package: its name, its directory name and the list of target groups it
 * holds.
 */
using System.Collections.Generic;

namespace Cyvezo.ARFramework.Model
{
    /// <summary>
    /// AR资源包
    /// </summary>
    public class ARRes
    {
        public string Name { get; set; }
        public List<ARGroup> Groups { get; set; }
        /// <summary>
        /// 目录名
        /// </summary>
        public string Dir { get; set; }
    }
}
