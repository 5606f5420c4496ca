using JetBrains.Annotations;
using System;

namespace Cytefen.Model.Information
{
	/// <summary>
	/// Describes a folder in a SharePoint web
	/// </summary>
	[PublicAPI]
	public interface IFolderInformation
	{

		/// <summary>
		/// Gets a Boolean value that indicates whether the folder exists under the list's root folder.
		/// </summary>
		bool Exists { get; }

		/// <summary>
		/// Specifies whether Web Application Open Platform Interface(WOPI) editing of Web Open Platform Interface (WOPI) supported Microsoft Office documents in this folder
		///  is enabled. True if WOPI editing of Microsoft Office documents in this folder is enabled; otherwise, false.
		/// </summary>
		bool IsWOPIEnabled { get; }

		/// <summary>
		/// Gets the number of items in the list directly contained in the folder.
		/// </summary>
		int ItemCount { get; }

		/// <summary>
		/// Gets the name of the folder.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Specifies the programmatic identifier for the application that was used to create the file. 
		/// This property is not used for WOPI editing and is retained for backward compatibility.
		/// </summary>
		string ProgID { get; }

		/// <summary>
		/// Gets the server-relative URL of the list folder.
		/// </summary>
		string ServerRelativeUrl { get; }

		/// <summary>
		/// Gets a DateTime object that specifies when the file was created.
		/// </summary>
		DateTime TimeCreated { get; }

		/// <summary>
		/// Gets a DateTime object that specifies when the file was last modified.
		/// </summary>
		DateTime TimeLastModified { get; }

		/// <summary>
		/// Gets the UniqueId identifier of the folder.
		/// </summary>
		Guid UniqueId { get; }

		/// <summary>
		/// Gets the path to the welcome page for the list folder.
		/// </summary>
		string WelcomePage { get; }

	}

}
