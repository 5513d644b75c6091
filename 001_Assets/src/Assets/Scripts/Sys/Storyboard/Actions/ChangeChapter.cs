/*
 * An empty storyboard step. The inherited default ends it on its first update.
 */
using System;
using UnityEngine;
using Assets.Scripts.UI;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard.Actions
{
    public class ChangeChapter : Action
    {
    }
}
