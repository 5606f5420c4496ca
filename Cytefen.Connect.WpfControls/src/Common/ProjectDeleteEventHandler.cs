namespace Cytefen.Connect.WpfControls.Common
{
    using System;

    using Cytefen.Connect.WpfControls.Common;

    /// <summary>
    /// Defines the <see cref="ProjectDeleteEventHandler" />.
    /// </summary>
    /// <param name="sender">Represent Object.</param>
    /// <param name="e">Represent EventArgs.</param>
    public delegate void ProjectDeleteEventHandler(object sender, ProjectDeleteEventArgs e);
}
