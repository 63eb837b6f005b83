/*
 * Serializable bet entry pairing an integer value with a flag for whether it can be bet.
 */
using UnityEngine;

using System;

namespace aSlot {
	[System.Serializable]
    public class BetsWrapper {
        public int value;
        public bool canBet;
    }
}
