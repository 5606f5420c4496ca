/*
 * Carries the project being deleted and the project search object supplied with it, as arguments
 * when a project delete event is raised.
 */
using Cytefen.Connect.WpfControls.Common;
using System;

namespace Cytefen.Connect.WpfControls.Common
{
    public class ProjectDeleteEventArgs : EventArgs
    {
        public ProjectDeleteEventArgs(ICytefenProject project, IProjectSearchObject projectSearchObject)
        {
            Project = project;
            ProjectSearchObject = projectSearchObject;
        }

        public ICytefenProject Project { get; set; }

        public IProjectSearchObject ProjectSearchObject { get; set; }
    }
}
