/*
 * Test entry that creates the storyboard whose ID is set in the inspector and plays it on start.
 */
using Assets.Scripts.Sys.Storyboard;
using Assets.Scripts.Test;
using Cyvezo.Common;
using UnityEngine;

public class StoryBoardTest : AppEntryForTest
{
    public int StoryID;
    protected override void onStart()
    {
        base.onStart();

        Storyboard story = Storyboard.Create(StoryID);
        story.Play();
       
    }
}
