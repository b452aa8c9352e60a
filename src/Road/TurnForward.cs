namespace DALLERO.Traffic.Road
{
	/// <summary>
	/// The kinds of turn a vehicle connector can be tagged with.
	/// </summary>
	public enum TurnForward
	{
		none,
		leftTurn,
		rightTurn,
		leftBack,
		rightBack
	}

}
