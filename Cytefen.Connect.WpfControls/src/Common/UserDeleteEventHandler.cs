namespace Cytefen.Connect.WpfControls.Common
{
    using System;

    using Cytefen.Connect.WpfControls.Common;

    /// <summary>
    /// Defines the <see cref="UserDeleteEventHandler" />.
    /// </summary>
    /// <param name="sender">Represent Object.</param>
    /// <param name="e">Represent EventArgs.</param>
    public delegate void UserDeleteEventHandler(object sender, UserDeleteEventArgs e);
}
