/*
 * Groups an email's status data with its upload results, attachments, parent web URL, location and
 * sync state, and defines EmailStatus, the states that SyncStatus can take.
 */
namespace Cytefen.Connect.WpfControls.EditMetadata.Objects
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    using Cytefen.Connect.DataProvider.Base;

    public interface IEmailStatusDataContainer
    {
        IEmailStatusData EmailStatusData { get; set; }

        List<IUploadStatus> MetadataResults { get; set; }

        List<IEditMetadataAttachment> Attachments { get; set; }

        EmailStatus SyncStatus { get; set; }

        string ParentWebUrl { get; set; }

        string Location { get; set; }

        SolidColorBrush Background { get; set; }

        /// <summary>
        /// These three visibilities have only getters, so an implementation computes them instead
        /// of having them set; the interface does not say from what.
        /// </summary>
        Visibility NotSyncedVisibility { get; }
        Visibility SyncedVisibility { get; }
        Visibility SyncErrorVisibility { get; }

        MouseButtonEventHandler Selected { get; set; }
    }

    /// <summary>
    /// EmailStatus has ten members with Synced first, so a default or uninitialised value reads as
    /// Synced, not Unknown.
    /// </summary>
    public enum EmailStatus
    {
        Synced,
        NotSynced,
        SyncError,
        Unknown,
        Unlogged,
        PreviouslyLogged,
        PreviouslyLoggedWithEmptyFields,
        UploadWithoutErrors,
        UploadWithErrors,
        Failed
    }
}
