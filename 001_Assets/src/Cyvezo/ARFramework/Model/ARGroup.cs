/*
 * Describes one group of trackable targets, with its name, its dataset name and a directory name.
 */
using System.Collections.Generic;

namespace Cyvezo.ARFramework.Model
{
    public class ARGroup
    {
        public string Name { get; set; }
        public string DataSet { get; set; }
        /// <summary>
        /// 目录名
        /// </summary>
        public string Dir { get; set; }
        public List<ARTrackableTarget> Targets { get; set; }
    }
}
