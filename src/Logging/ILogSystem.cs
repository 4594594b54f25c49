namespace IxdaLio.DrariRix.Logging
{
	/// <summary>
	/// A log system that internal actions can be logged into
	/// (see <see cref="IxdaLio.DrariRix.Actions.IInternalAction.LogAction"/>).
	/// </summary>
	public interface ILogSystem
	{
	}
}
