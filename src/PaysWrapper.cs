/*
 * Serializable holder of pay values, per-entry anticipation flags, and a pay and anticipation
 * sound.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[System.Serializable]
public class PaysWrapper {
    public List<int> pays;
    public List<bool> anticipate;
    public AudioClip paySound;
    public AudioClip anticipationSound;
}
