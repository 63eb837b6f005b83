/*
 * Serializable pair of an integer position list and a color for one line.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[System.Serializable]
public class LinesWrapper {
    public List<int> positions;
    public Color lineColor;
}
