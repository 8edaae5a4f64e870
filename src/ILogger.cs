/*
 * Contract for error, debug and info logging that Logger implements.
 */
namespace AlmeRel.AppLogin
{
	internal interface ILogger
	{
		void LogError(string message);
		void LogDebug(string message);
		void LogInfo(string message);
	}
}
