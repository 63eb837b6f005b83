// Stand-in for the slot-machine engine asset's win display (SlotWins) and pay-line display
// (SlotLines). The Slot runs the display; the game ends the win effects with EndEffect.
using System.Collections.Generic;
using UnityEngine;

public class SlotWins
{
    public enum PlayingState
    {
        none,
        playwins,
        showlines
    }

    /// <summary>
    /// playwins from the end of a spin until the game calls EndEffect, then showlines while each
    /// winning line is shown in turn.
    /// </summary>
    public PlayingState playingstate = PlayingState.none;
    public float lineDisplayTime = 1f;

    internal float timer;
    internal int shown;

    public void EndEffect()
    {
        if (playingstate != PlayingState.playwins)
        {
            return;
        }
        playingstate = PlayingState.showlines;
        shown = 0;
        // The first line shows on the next frame.
        timer = lineDisplayTime;
    }
}

public class SlotLines
{
    /// <summary>
    /// Optional objects drawing each line (same index as Slot.lines); -1 when no line is shown.
    /// </summary>
    public List<GameObject> lineObjects = new List<GameObject>();
    public int displayedLine = -1;

    public void displayOneLines(int line)
    {
        hideLines();
        displayedLine = line;
        if (line < lineObjects.Count && lineObjects[line] != null)
        {
            lineObjects[line].SetActive(true);
        }
    }

    public void hideLines()
    {
        displayedLine = -1;
        foreach (GameObject line in lineObjects)
        {
            if (line != null)
            {
                line.SetActive(false);
            }
        }
    }
}
