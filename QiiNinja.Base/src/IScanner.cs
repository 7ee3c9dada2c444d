using System;
using System.Collections.Generic;

namespace QiiNinja.Base
{
	/// <summary>
	/// QN_Base Scanner Object Interface
	/// </summary>
	public interface IScanner : IObject
	{
		/// <summary>
		/// Scan for new Items!
		/// </summary>
		List<ISubject> Items
		{
    		// Read-only, so callers get the list the scanner exposes. Update is where a scanner
    		// refreshes after changes in watched folders.
    		get;
		}
		
		/// <summary>
		/// This method is called by the service when events on watched folders
		/// were indicating changes.
		/// </summary>
		void Update();
	}
}
