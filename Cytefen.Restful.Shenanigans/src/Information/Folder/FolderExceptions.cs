using Cytefen.Restful.Shenanigans.Exceptions;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Folder
{
	/// <summary>
	/// Exception for when a name is not legal for a File or Folder
	/// </summary>
	public class IllegalFileOrFolderNameException : System.Exception
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="newName">The illegal name</param>
		public IllegalFileOrFolderNameException(string newName) : base($"'{newName}' is not legal for File or Folder") { }

	}

	/// <summary>
	/// Exception for when a Folder cannot be renamed
	/// </summary>
	public class CannotRenameFolderException : System.Exception
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Message for the Exception</param>
		public CannotRenameFolderException([NotNull] string message) : base(message) { }

	}
}
