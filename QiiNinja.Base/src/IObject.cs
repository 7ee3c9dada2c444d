using System;

namespace QiiNinja.Base
{
	/// <summary>
	/// Base contract shared by actions, subjects, scanners and modules. Only Icon is writable.
	/// </summary>
	public interface IObject
	{
		/// <summary>
		/// The name of this object.
		/// </summary>
		String Name { get; }
		
		/// <summary>
		/// The long description of this object. This may be displayed
		/// in tooltips. Should not be a single line.
		/// </summary>
		String Description { get; }
		
		/// <summary>
		/// The path to an icon for this object.
		/// </summary>
		String Icon { set; get; }		
	}
}
