using System;

namespace pridaLia.iTSync_Manager
{
	/// <summary>
	/// Thrown inside a worker thread when its wait callback says the user is aborting.
	/// </summary>
	public class UserStoppedThreadException : Exception
	{
	}
}
