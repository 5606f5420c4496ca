namespace Cytefen.Connect.WpfControls.EditMetadata.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    using Cytefen.ServiceModel.Emails;

    /// <summary>
    /// Defines the <see cref="IEmailStatusData" />.
    /// </summary>
    public interface IEmailStatusData
    {
        /// <summary>
        /// Gets or sets the LogLocationName.
        /// </summary>
        string LogLocationName { get; set; }

        /// <summary>
        /// Gets or sets the RootFolderName.
        /// </summary>
        string RootFolderName { get; set; }

        /// <summary>
        /// Gets or sets the Initials.
        /// </summary>
        string Initials { get; set; }

        /// <summary>
        /// Gets or sets the RootFolderInitials.
        /// </summary>
        string RootFolderInitials { get; set; }

        /// <summary>
        /// Gets or sets the LoglocationPath.
        /// </summary>
        string LoglocationPath { get; set; }

        /// <summary>
        /// Gets or sets the Locations.
        /// </summary>
        List<string> Locations { get; set; }

        /// <summary>
        /// Gets or sets the LocationObjects.
        /// </summary>
        List<ILocation> LocationObjects { get; set; }

        /// <summary>
        /// Gets the MultipleLocationsVisibility.
        /// </summary>
        Visibility MultipleLocationsVisibility { get; }

        /// <summary>
        /// Gets or sets the EmailFilelocationPath.
        /// </summary>
        string EmailFilelocationPath { get; set; }

        /// <summary>
        /// Gets or sets the RootFolderPath.
        /// </summary>
        string RootFolderPath { get; set; }

        /// <summary>
        /// Gets or sets the LogTime.
        /// </summary>
        string LogTime { get; set; }

        /// <summary>
        /// Gets or sets the LogUserEmail.
        /// </summary>
        string LogUserEmail { get; set; }

        /// <summary>
        /// Gets or sets the LogUserName.
        /// </summary>
        string LogUserName { get; set; }

        /// <summary>
        /// Gets or sets the AttachmentsCount.
        /// </summary>
        int AttachmentsCount { get; set; }

        /// <summary>
        /// Gets or sets the ConversationTopic.
        /// </summary>
        string ConversationTopic { get; set; }

        /// <summary>
        /// Gets or sets the Subject.
        /// </summary>
        string Subject { get; set; }

        /// <summary>
        /// Gets or sets the LogTimeDate.
        /// </summary>
        DateTime LogTimeDate { get; set; }

        /// <summary>
        /// Gets or sets the FromUser.
        /// </summary>
        string FromUser { get; set; }

        /// <summary>
        /// Gets or sets the AttachmentsNames.
        /// </summary>
        string AttachmentsNames { get; set; }

        /// <summary>
        /// Gets or sets the AttachmentsUrls.
        /// </summary>
        List<string> AttachmentsUrls { get; set; }

        /// <summary>
        /// Gets or sets the ToUsers.
        /// </summary>
        string ToUsers { get; set; }

        /// <summary>
        /// Gets the Contact.
        /// </summary>
        string Contact { get; }

        /// <summary>
        /// Gets the AttachmentVisibility.
        /// </summary>
        Visibility AttachmentVisibility { get; }

        /// <summary>
        /// Gets or sets the EmailDirection.
        /// </summary>
        EmailDirection EmailDirection { get; set; }

        /// <summary>
        /// Gets the IncomingIconVisibility.
        /// </summary>
        Visibility IncomingIconVisibility { get; }

        /// <summary>
        /// Gets the OutgoingIconVisibility.
        /// </summary>
        Visibility OutgoingIconVisibility { get; }
    }
}
