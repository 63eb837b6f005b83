using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// A pick-based bonus round where each hidden item holds a reward drawn from one of five preset
/// reward sets.
/// </summary>
public class BonusSelect16Item : BonusGameBase
{
	public enum Type{
		Coin,
		Magnification,
		TouchUp,
	}
	[Serializable]
	public class Target{
		public Type type;
		public float num;
	}

	[SerializeField]
	private List<SelectItem> itemList;
	[SerializeField]
	private List<Target> compensationSet1;
	[SerializeField]
	private List<Target> compensationSet2;
	[SerializeField]
	private List<Target> compensationSet3;
	[SerializeField]
	private List<Target> compensationSet4;
	[SerializeField]
	private List<Target> compensationSet5;
	[HideInInspector]
	public int touchcount = 3;
	List<int> shuffleList;
	float endTimer;
	bool endflag;
	int allcount;
	private void OnEnable(){
		if (mode == Mode.Init) {
			Init ();
		}
	}
	/// <summary>
	/// Each of the five compensation sets must have at least itemList.Count entries, since shuffled
	/// indices 0..Count-1 index into them.
	/// </summary>
	private void Init(){
		touchcount = 3;
		allcount = 0;
		endflag = false;
		shuffleList = new List<int>();
		for (var i=0;i<itemList.Count;i++) {
			shuffleList.Add(i);
		}
		// The shuffle only permutes which item gets which entry; the chosen set's rewards stay the
		// same, only their positions change.
		Shuffle();
		// The int overload excludes the upper bound, so rand is 0 to 4, one per compensation set.
		int rand = UnityEngine.Random.Range (0, 5);

		for (var i=0;i<itemList.Count;i++) {
			itemList [i].Reset ();
			switch (rand) {
			case 0:
				itemList [i].Init (compensationSet1 [shuffleList [i]].type, bet, compensationSet1 [shuffleList [i]].num);
				break;
			case 1:
				itemList [i].Init (compensationSet2 [shuffleList [i]].type, bet, compensationSet2 [shuffleList [i]].num);
				break;
			case 2:
				itemList [i].Init (compensationSet3 [shuffleList [i]].type, bet, compensationSet3 [shuffleList [i]].num);
				break;
			case 3:
				itemList [i].Init (compensationSet4 [shuffleList [i]].type, bet, compensationSet4 [shuffleList [i]].num);
				break;
			case 4:
				itemList [i].Init (compensationSet5 [shuffleList [i]].type, bet, compensationSet5 [shuffleList [i]].num);
				break;
			}
		}
		mode = Mode.Stay;
	}
	void Update(){
		base.Update();
		discription.text = "Last Touch :" + touchcount;
		// Waits two seconds after the last reveal before showing the result.
		if (endflag) {
			endTimer += Time.deltaTime;
			if (endTimer > 2.0f) {
				mode = Mode.Result;
				endflag = false;
				endTimer = 0;
				Result ();
			}
		}
	}

	/// <summary>
	/// TouchUp can raise touchcount here, so the reveal of the rest only starts once picks are used
	/// up, or once no item is left closed.
	/// </summary>
	public void OpenEnd(SelectItem item){
		switch (item.type) {
		case Type.Coin:
			coin+=item.num;
			break;
		case Type.TouchUp:
			touchcount+=(int)item.num;
			break;
		case Type.Magnification:
			magnification+=item.num;
			break;
		}
		// allcount counts the pending reveals; each one reports back through OpenAllEnd. With none
		// left closed, nothing reports back, so the result follows at once.
		if (touchcount <= 0 || itemList.TrueForAll (i => i.openFlag)) {
			for (int i = 0; i < itemList.Count; i++) {
				if (!itemList [i].openFlag) {
					itemList [i].OpenAll ();
					allcount++;
				}
			}
			if (allcount <= 0) {
				endflag = true;
			}
		}
	}
	/// <summary>
	/// Counts down the pending reveals; the last one starts the wait for the result.
	/// </summary>
	public void OpenAllEnd(){
		allcount--;
		if (allcount <= 0) {
			endflag = true;
		}
	}

	//乱数器
	protected void Shuffle() {
		int randomNum = UnityEngine.Random.Range (int.MinValue, int.MaxValue);
		System.Random rng = new System.Random( randomNum );
		int n = shuffleList.Count;
		// Fisher-Yates: each step swaps position n with a random k in 0..n.
		while (n > 1) {
			n--;
			int k = rng.Next(n + 1);
			int value1 = shuffleList[k];
			shuffleList[k] = shuffleList[n];
			shuffleList[n] = value1;
		}
	}
}
