/*
 * Builds the default incentive list at start-up, and calls ShowDilog after the base handling
 * whenever a judgement comes back true.
 */
using UnityEngine;
using JALNEDOR;

public class IncentiveSample : IncentiveEventBase 
{
	private void Start()
	{
		Incentive.SetDefaultIncentive();
	}

	public override void OnJudge(bool judge, IncentiveController incentiveController)
	{
		base.OnJudge(judge, incentiveController);
		if (judge)
		{
			this.ShowDilog();
		}
	}

	public void ShowDilog()
	{
	}

	public void Yes()
	{
		this.Last();
	}
}
