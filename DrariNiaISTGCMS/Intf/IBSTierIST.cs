using System;

namespace PelveVex.Intf
{
	/// <summary>
	/// IBSTierIST - what the add-in's view asks of a session's business tier
	/// (its dependent session object): saving the session to the database.
	/// </summary>
	public interface IBSTierIST
	{
		/// <summary>
		/// Persists the session to the database.
		/// </summary>
		void Save();
		/// <summary>
		/// While true, the view keeps Save and Set Internal Std disabled.
		/// </summary>
		bool IsSaved();
	}
}
