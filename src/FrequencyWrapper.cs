/*
 * Serializable list of per-reel frequencies, created with one entry set to 1 for each reel.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[System.Serializable]
public class FrequencyWrapper {
	public List<int> freq;
	public FrequencyWrapper(int numberOfReels ){
		freq = new List<int>();
		freq.Capacity = numberOfReels;
		for(int i = 0; i < numberOfReels; i++){
			freq.Add(1);
		}
	}
}
