/*
 * An empty internal storyboard step. The base default ends it on its first update.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Sys.Storyboard.Actions
{
    class InitScene : Action
    {

    }
}
