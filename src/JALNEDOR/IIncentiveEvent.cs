namespace JALNEDOR
{
    /// <summary>
    /// Told the result of each Incentive.Judge it was passed to.
    /// </summary>
    public interface IIncentiveEvent
    {
        void OnJudge(bool judge, IncentiveController incentiveController);
    }
}
