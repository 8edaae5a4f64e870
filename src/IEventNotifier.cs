namespace AlmeRel.Authentication
{
	/// <summary>
	/// Receives the login signal and the log events of a sign-in.
	/// </summary>
	public interface IEventNotifier
	{
		void notifyLogin(string userId, string group);
		void logEvent(string source, string message);
	}
}
