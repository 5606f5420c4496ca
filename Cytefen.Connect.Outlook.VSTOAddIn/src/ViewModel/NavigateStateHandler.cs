/*
 * Keeps navigation history as a stack of NavigateState snapshots beside a mutable Current state.
 * PushCurrent snapshots Current only when its SharePoint folder URL is known and differs from the
 * top entry's, and PopPrevious discards the top and copies the new top back into Current.
 */
using System.Collections.Generic;
using Cytefen.LocationData.SharePoint.LocationInfo;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    class NavigateStateHandler
    {
        public readonly Stack<NavigateState> History = new Stack<NavigateState>();

        public NavigateState Current = new NavigateState();

        public void PushCurrent()
        {
            // The snapshot copies references of the eight properties, so the objects they point to
            // are shared with Current, not duplicated.
            var newState = new NavigateState()
            {
                QueryState = Current.QueryState,
                OrderByList = Current.OrderByList,
                ContainerLocation = Current.ContainerLocation,
                SelectedFavorite = Current.SelectedFavorite,
                SearchValue = Current.SearchValue,
                ResultSource = Current.ResultSource,
                RefinerSelection = Current.RefinerSelection,
                GridFilter = Current.GridFilter,
            };
            NavigateState oldState = null;
            if (History.Count > 0)
            {
                oldState = History.Peek();
            }
            var folderUrl = (newState?.ContainerLocation?.LocationInformation as SharePointLocationInformation)?.FolderUrl;
            var oldFolderUrl =
                (oldState?.ContainerLocation?.LocationInformation as SharePointLocationInformation)?.FolderUrl;

            // Example: top holds folder A; pushing while Current is in A adds nothing, pushing in
            // B adds B. A location that is not SharePoint yields a null URL and is never pushed.
            if (folderUrl != null && folderUrl.Equals(oldFolderUrl) == false)
            {
                History.Push(newState);
            }
        }

        public bool PopPrevious()
        {
            if (History.Count > 0)
            {
                // The top entry is the state being left; the next one down is restored and stays
                // on the stack, so with one entry the call empties the stack, leaves Current
                // unchanged and returns false.
                History.Pop();
                if (History.Count > 0)
                {
                    var prev = History.Peek();

                    Current.QueryState = prev.QueryState;
                    Current.OrderByList = prev.OrderByList;
                    Current.ContainerLocation = prev.ContainerLocation;
                    Current.SelectedFavorite = prev.SelectedFavorite;
                    Current.SearchValue = prev.SearchValue;
                    Current.ResultSource = prev.ResultSource;
                    Current.RefinerSelection = prev.RefinerSelection;
                    Current.GridFilter = prev.GridFilter;

                    return true;
                }
            }

            return false;
        }
    }
}
