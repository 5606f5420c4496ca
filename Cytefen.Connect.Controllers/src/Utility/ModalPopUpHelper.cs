/*
 * Builds and shows modal pop-up dialogs from resource-backed buttons and small user controls. Most
 * Show methods declare a null `dialog` local, build a DialogModel whose button callbacks capture
 * that local, then assign the window returned by CreateModalDialogObject, so a click closes the
 * dialog that was created after the callbacks. CreateModalButton turns a resource key into a
 * button, and yields no button when the key has no string. CreateModalDialogObject picks the
 * position and owner from either a native window handle or a WPF Window. The public Create* model
 * builders return a model only, which the caller must wrap and show itself.
 */
using Cytefen.Connect.Common.Utility;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.ModalPopUps;
using Cytefen.Connect.WpfControls.ModalPopUpUserControl;
using System;
using Cytefen.Restful.Shenanigans.Tools;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Cytefen.Connect.Controllers.Utility
{
    public static class ModalPopUpHelper
    {
        #region Private Variables
        /// <summary>
        /// Shared logger, used by the catch blocks in the overwrite pop-up's Ok action and in
        /// CreateModalDialogObject.
        /// </summary>
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;
        #endregion Private Variables

        #region Public Methods

        /// <summary>
        /// Create dialog button object, for provided resource key name
        /// </summary>
        /// <param name="resourceKey"></param>
        /// <param name="actionOnClick"></param>
        /// <param name="enableButton"></param>
        /// <returns></returns>
        public static DialogButtonDef CreateModalButton(string resourceKey, Action<object> actionOnClick, Func<object, bool> enableButton = null)
        {
            // The argument is a resource key, not display text; the string is looked up for the
            // current resource culture.
            string resourceString = CytefenResource.ResourceManager.GetString(resourceKey, CytefenResource.Culture);
            // Without a found string or without a click action the method returns null, and the
            // model's button slot stays empty.
            if (!string.IsNullOrEmpty(resourceString) && actionOnClick != null)
            {
                if (enableButton == null)
                {
                    // With no predicate given, the command can always execute, so the button is
                    // never disabled.
                    enableButton = parameter => true;
                }
                // Id is the display text with every run of non-alphanumeric characters removed,
                // e.g. "Save As..." gives "SaveAs". enableButton becomes the command's CanExecute
                // check.
                return new DialogButtonDef() { Text = resourceString, Id = Regex.Replace(resourceString, "[^0-9a-zA-Z]+", ""), ClickEvent = new RelayCommand(actionOnClick, enableButton) };
            }
            return null;
        }

        // show delete modal overload for window handle
        public static Cytefen.Connect.WpfControls.ModalPopUps.ModalDialog ShowDeleteModal(IntPtr currentOutlookHandle, string firstFileName, int fileCount, Action<object> actionOnClick)
        {
            // The lambda captures this variable, not its current null value, so Cancel sees the
            // dialog assigned below. The null check covers a click before assignment or a failed
            // creation that returned null.
            ModalDialog dialog = null;
            IDialogModel modalDialogModal = CreateDialogModelObjectForDeleteFile(firstFileName, fileCount, actionOnClick, paramter =>
            {
                if (dialog != null)
                {
                    dialog.Close();
                }
            });
            // The dialog is returned without being shown; the caller must show it. With a handle
            // and the default setManualPosition, its top-left corner is placed at the handle
            // window's centre.
            dialog = CreateModalDialogObject(modalDialogModal, currentOutlookHandle);
            return dialog;
        }

        // show delete modal overload for control object
        public static Cytefen.Connect.WpfControls.ModalPopUps.ModalDialog ShowDeleteModal(Window controlObj, string firstFileName, int fileCount, Action<object> actionOnClick)
        {
            // Same flow as the handle overload, but the window becomes the WPF Owner and the
            // dialog opens centred on it.
            ModalDialog dialog = null;
            IDialogModel modalDialogModal = CreateDialogModelObjectForDeleteFile(firstFileName, fileCount, actionOnClick, paramter =>
            {
                if (dialog != null)
                {
                    dialog.Close();
                }
            });
            dialog = CreateModalDialogObject(modalDialogModal, ptrObject: null, controlObj: controlObj);
            return dialog;
        }
        /// <summary>
        /// Only an Ok button is created, and clicking it just closes the dialog.
        /// </summary>
        public static void ShowMessage(String message, String header, Window controlObj)
        {
            ModalDialog dialog = null;
            IDialogModel modelObject = CreateDialogModelObjectForMessage(message, header, paramter =>
            {
                if (dialog != null)
                {
                    dialog.Close();
                }
            });
            dialog = CreateModalDialogObject(modelObject, ptrObject: null, controlObj: controlObj);
            // CreateModalDialogObject returns null on a null model or an exception, hence the
            // null-conditional; ShowDialog blocks until the dialog closes.
            dialog?.ShowDialog();
        }
        /// <summary>
        /// okButtonText and cancelButtonText are resource key names, because CreateModalButton
        /// looks them up. A key without a string leaves that button out.
        /// </summary>
        public static void ShowConfirmationMessage(String message, String header, String okButtonText, String cancelButtonText, Action<object> actionOnClick, Window controlObj)
        {
            ModalDialog dialog = null;
            IDialogModel modelObject = CreateDialogModelObjectForConfirmationMessage(message, okButtonText, cancelButtonText, header, paramter =>
            {
                if (dialog != null)
                {
                    dialog.Close();
                    // The dialog is closed before actionOnClick runs, and the closed dialog is
                    // passed as its argument. The action is skipped entirely if dialog is still
                    // null.
                    actionOnClick(dialog);
                }
            }, paramter =>
            {
                if (dialog != null)
                {
                    dialog.Close();
                }
            });
            dialog = CreateModalDialogObject(modelObject, ptrObject: null, controlObj: controlObj);
            dialog?.ShowDialog();
        }
        public static void ShowConfirmationMessage(String message, String header, Action<object> actionOnClick, Window controlObj)
        {
            ModalDialog dialog = null;
            // Yes and No resource key names are passed here, because
            // CreateModalButton looks its first argument up again; the button appears only if that
            // lookup finds a string.
            IDialogModel modelObject = CreateDialogModelObjectForConfirmationMessage(message, nameof(CytefenResource.Yes), nameof(CytefenResource.No), header, paramter =>
            {
                if (dialog != null)
                {
                    dialog.Close();
                    actionOnClick(dialog);
                }
            }, paramter =>
            {
                if (dialog != null)
                {
                    dialog.Close();
                }
            });
            dialog = CreateModalDialogObject(modelObject, ptrObject: null, controlObj: controlObj);
            dialog?.ShowDialog();
        }

        /// <summary>
        /// Handle-based twin of the Window overload; the dialog is owned by the native window
        /// through OwnerHandle.
        /// </summary>
        public static void ShowMessage(String message, String header, IntPtr currentOutlookHandle)
        {
            ModalDialog dialog = null;
            IDialogModel modelObject = CreateDialogModelObjectForMessage(message, header, paramter =>
            {
                if (dialog != null)
                {
                    dialog.Close();
                }
            });
            dialog = CreateModalDialogObject(modelObject, currentOutlookHandle);
            dialog?.ShowDialog();
        }

        /// <summary>
        /// Same confirmation flow as the Window overload; the confirm action runs only after the
        /// dialog has closed.
        /// </summary>
        public static void ShowConfirmationMessage(String message, String header, String okButtonText, String cancelButtonText, Action<object> actionOnClick, IntPtr currentOutlookHandle)
        {
            ModalDialog dialog = null;
            IDialogModel modelObject = CreateDialogModelObjectForConfirmationMessage(message, okButtonText, cancelButtonText, header, paramter =>
            {
                if (dialog != null)
                {
                    dialog.Close();
                    actionOnClick(dialog);
                }
            }, paramter =>
            {
                if (dialog != null)
                {
                    dialog.Close();
                }
            });
            dialog = CreateModalDialogObject(modelObject, currentOutlookHandle);
            dialog?.ShowDialog();
        }
        /// <summary>
        /// The model is returned unshown. Create stays disabled for a null command parameter, and
        /// also when the parameter's control is a CreateFolderPopUpUserControl whose name is blank
        /// or matches the illegal-name pattern, case-insensitively.
        /// </summary>
        public static IDialogModel CreateDialogModelObjectForCreateFolder(string parentFolderUrl, Action<object> actionOnClick, Action<object> cancelOnClick)
        {
            DialogModel modalDialogModal = new DialogModel();
            modalDialogModal.WindowHeader = CytefenResource.CreateFolder;
            modalDialogModal.SecondaryButton = CreateModalButton(nameof(CytefenResource.Cancel), cancelOnClick, null);
            modalDialogModal.PrimaryButton = CreateModalButton(nameof(CytefenResource.Create), actionOnClick, parameter =>
            {
                if (parameter == null)
                {
                    return false;
                }
                // When the control is of another type, the pattern test fails and the predicate
                // falls through to true, enabling the button.
                if ((parameter as DialogModel).UserControl is CreateFolderPopUpUserControl folder)
                {
                    if (string.IsNullOrWhiteSpace(folder.FolderName) || Regex.IsMatch(folder.FolderName, SharePointOnlineFileFolderNameSanitation.IllegalNameRegexPattern, RegexOptions.IgnoreCase))
                    {
                        return false;
                    }
                }
                return true;
            });
            modalDialogModal.UserControl = new CreateFolderPopUpUserControl();
            return modalDialogModal;
        }
        /// <summary>
        /// "Update" is passed as a resource key name, like the nameof keys. Enabling follows the
        /// create-folder rule, applied to RenameFile.NewName.
        /// </summary>
        public static IDialogModel CreateDialogModelForRename(string oldFileName, Action<object> actionOnClick, Action<object> cancelOnClick)
        {
            DialogModel modalDialogModal = new DialogModel();
            modalDialogModal.WindowHeader = CytefenResource.Rename;
            modalDialogModal.SecondaryButton = CreateModalButton(nameof(CytefenResource.Cancel), cancelOnClick, null);
            modalDialogModal.PrimaryButton = CreateModalButton("Update", actionOnClick,
                (parameter) =>
                {
                    if (parameter == null)
                    {
                        return false;
                    }
                    if ((parameter as DialogModel)?.UserControl is RenameFile file)
                    {
                        if (string.IsNullOrWhiteSpace(file.NewName) || Regex.IsMatch(file.NewName, SharePointOnlineFileFolderNameSanitation.IllegalNameRegexPattern, RegexOptions.IgnoreCase))
                        {
                            return false;
                        }
                    }
                    return true;
                });


            RenameFile popUpUserControl = new RenameFile() { CurrentFileName = oldFileName };
            // Splitting happens at the last dot: "report.final.docx" gives NewName "report.final"
            // and FileExtension ".docx". A leading-dot name such as ".gitignore" gives an empty
            // NewName, so Update starts disabled.
            int lastDotPos = oldFileName.LastIndexOf(".");
            if (lastDotPos > -1)
            {
                popUpUserControl.NewName = oldFileName.Substring(0, lastDotPos);
                popUpUserControl.FileExtension = oldFileName.Substring(lastDotPos);
            }
            else
            {
                // With no dot, the whole name is editable and FileExtension is left unset.
                popUpUserControl.NewName = oldFileName;

            }
            modalDialogModal.UserControl = popUpUserControl;

            return modalDialogModal;
        }
        /// <summary>
        /// isNew picks both the header and the primary key: Save and SavePinAs for a new pin,
        /// "Update" and RenamePin otherwise. Unlike rename, the pin name is only checked for being
        /// blank, not against the illegal-name pattern.
        /// </summary>
        public static IDialogModel CreateDialogModelForPin(string oldFileName, bool isNew, Action<object> actionOnClick, Action<object> cancelOnClick)
        {
            DialogModel modalDialogModal = new DialogModel();
            modalDialogModal.WindowHeader = isNew ? CytefenResource.SavePinAs : CytefenResource.RenamePin;
            modalDialogModal.SecondaryButton = CreateModalButton(nameof(CytefenResource.Cancel), cancelOnClick, null);
            modalDialogModal.PrimaryButton = CreateModalButton(isNew ? nameof(CytefenResource.Save) : "Update", actionOnClick,
                (parameter) =>
                {
                    if (parameter == null)
                    {
                        return false;
                    }
                    if ((parameter as DialogModel).UserControl is PinModal pin)
                    {
                        if (string.IsNullOrWhiteSpace(pin.PinName))
                        {
                            return false;
                        }
                    }
                    return true;
                });

            // The existing name is pre-filled, so an unchanged non-blank name leaves the primary
            // button enabled.
            PinModal popUpUserControl = new PinModal() { PinName = oldFileName };


            modalDialogModal.UserControl = popUpUserControl;

            return modalDialogModal;
        }
        /// <summary>
        /// Builds the dialog and shows it in one call, blocking until it closes.
        /// </summary>
        public static void ExistingFileOverwritePopUp(IExistingFileOverWritePopUpCollection fileCollection, IntPtr? currentOutlookHandle, Window controlObj, Action<object> actionOnClick)
        {
            ExistingFileOverwritePopUp popup = new ExistingFileOverwritePopUp(fileCollection);
            ModalDialog dialog = null;

            IDialogModel modalDialogModal = new DialogModel();
            modalDialogModal.ShowLogo = false;
            modalDialogModal.WindowHeader = CytefenResource.ExistingFileOverwritePopUpTitle;

            // Cancel clears SelectAll on the collection before closing, so a later reader of the
            // collection does not see the selection as applied.
            modalDialogModal.SecondaryButton = CreateModalButton(nameof(CytefenResource.Cancel), (parameter) =>
            {
                if (fileCollection != null)
                {
                    fileCollection.SelectAll = false;
                }
                if (dialog != null)
                {
                    dialog.Close();
                }
            }, null);
            // Any exception from actionOnClick is logged and swallowed, and the finally block
            // closes the dialog whether the action failed or not.
            modalDialogModal.PrimaryButton = CreateModalButton("Ok", (parameter) =>
            {
                try
                {
                    actionOnClick?.Invoke(parameter);
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "error in file {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
                }
                finally
                {
                    if (dialog != null)
                    {
                        dialog.Close();
                    }
                }
            }, null);
            modalDialogModal.UserControl = popup;

            // Both owners are passed. A handle takes precedence in CreateModalDialogObject, so
            // controlObj becomes Owner only when currentOutlookHandle is null.
            dialog = CreateModalDialogObject(modalDialogModal, currentOutlookHandle, controlObj);

            dialog.ShowDialog();
        }

        #endregion Public Methods


        #region Private Methods
        /// <summary>
        /// No Delete button appears unless actionOnClick is given, because CreateModalButton needs
        /// a click action.
        /// </summary>
        private static IDialogModel CreateDialogModelObjectForDeleteFile(string firstFileName, int fileCount, Action<object> actionOnClick, Action<object> cancelOnClick)
        {
            DialogModel modalDialogModal = new DialogModel();
            modalDialogModal.ShowLogo = false;
            modalDialogModal.WindowHeader = CytefenResource.Delete;
            modalDialogModal.PrimaryButton = CreateModalButton(nameof(CytefenResource.Delete), actionOnClick, null);
            modalDialogModal.SecondaryButton = CreateModalButton(nameof(CytefenResource.Cancel), cancelOnClick, null);
            DeleteWarning popUpUserControl = new DeleteWarning();
            // For example, "a.txt" with fileCount 3 gives format arguments ` "a.txt` and ` 2"`,
            // the count of other files. A fileCount of 1, 0 or less takes the single-file branch.
            if (fileCount > 1)
            {
                popUpUserControl.Message = String.Format(CytefenResource.DeleteMultipleConfirmation, " " + "\"" + firstFileName, " " + (fileCount - 1) + "\"");
            }
            else
            {
                popUpUserControl.Message = String.Format(CytefenResource.DeleteSingleConfirmation, " \"" + firstFileName + "\"");
            }
            modalDialogModal.UserControl = popUpUserControl;
            return modalDialogModal;
        }

        /// <summary>
        /// Create modal dialog with message and action
        /// </summary>
        /// <param name="message"></param>
        /// <param name="windowHeader"></param>
        /// <param name="actionOnClick"></param>
        /// <param name="cancelOnClick"></param>
        /// <returns></returns>
        public static IDialogModel CreateDialogModelObjectForDelete(String message, string windowHeader, Action<object> actionOnClick, Action<object> cancelOnClick)
        {
            DialogModel modalDialogModal = new DialogModel();
            modalDialogModal.ShowLogo = false;
            modalDialogModal.WindowHeader = string.IsNullOrEmpty(windowHeader) ? CytefenResource.Delete : windowHeader;
            modalDialogModal.PrimaryButton = CreateModalButton(nameof(CytefenResource.Delete), actionOnClick, null);
            modalDialogModal.SecondaryButton = CreateModalButton(nameof(CytefenResource.Cancel), cancelOnClick, null);
            DeleteWarning popUpUserControl = new DeleteWarning();           
            popUpUserControl.Message = message;           
            modalDialogModal.UserControl = popUpUserControl;
            return modalDialogModal;
        }
        /// <summary>
        /// Only a primary Ok button is set; no secondary button is created.
        /// </summary>
        private static IDialogModel CreateDialogModelObjectForMessage(String message, string header, Action<object> actionOnClick)
        {
            DialogModel modalDialogModal = new DialogModel();
            modalDialogModal.ShowLogo = false;
            modalDialogModal.WindowHeader = header;
            modalDialogModal.PrimaryButton = CreateModalButton(nameof(CytefenResource.Ok), actionOnClick, null);
            CytefenMessageBox popUpUserControl = new CytefenMessageBox();
            popUpUserControl.Message = message;
            modalDialogModal.UserControl = popUpUserControl;
            return modalDialogModal;
        }
        /// <summary>
        /// Both button texts are resource keys passed straight to CreateModalButton.
        /// </summary>
        private static IDialogModel CreateDialogModelObjectForConfirmationMessage(String message, string okButtonText, string cancelButtonText, string header, Action<object> actionOnClick, Action<object> cancelOnClick)
        {
            DialogModel modalDialogModal = new DialogModel();
            modalDialogModal.ShowLogo = false;
            modalDialogModal.WindowHeader = header;
            modalDialogModal.PrimaryButton = CreateModalButton(okButtonText, actionOnClick, null);
            modalDialogModal.SecondaryButton = CreateModalButton(cancelButtonText, cancelOnClick, null);
            CytefenMessageBox popUpUserControl = new CytefenMessageBox();
            popUpUserControl.Message = message;
            modalDialogModal.UserControl = popUpUserControl;
            return modalDialogModal;
        }

        /// <summary>
        /// Create dialog window with required actions
        /// </summary>
        /// <param name="modelObject"></param>
        /// <param name="ptrObject"></param>
        /// <param name="controlObj"></param>
        /// <param name="setManualPosition"></param>
        /// <returns></returns>
        public static ModalDialog CreateModalDialogObject(IDialogModel modelObject, IntPtr? ptrObject, Window controlObj = null, bool setManualPosition = true, bool doNotLockParent = false)
        {
            try
            {
                if (modelObject != null)
                {
                    Cytefen.Connect.WpfControls.ModalPopUps.ModalDialog dialog = new Cytefen.Connect.WpfControls.ModalPopUps.ModalDialog(modelObject);
                    // With neither owner there is nothing to centre on, so the dialog is centred
                    // on screen and kept topmost.
                    if (ptrObject == null && controlObj == null)
                    {
                        dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        dialog.IsTopmost = true;
                    }
                    else
                    {
                        // CenterOwner applies to both owner kinds, but the manual positioning
                        // below overrides it for handles.
                        dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    }
                    dialog.SizeToContent = true;
                    if (ptrObject.HasValue)
                    {
                        if (setManualPosition)
                        {
                            User32Functions.RECT rect = new User32Functions.RECT();
                            User32Functions.GetWindowRect(ptrObject.Value, ref rect);

                            // With rect Left 100, Right 900, Top 50, Bottom 650, the width is 800
                            // and the height is 600. That sets Left 500 and Top 350, which places
                            // the dialog's top-left corner, not its centre, at the window centre.
                            int width = rect.Right - rect.Left;
                            int height = rect.Bottom - rect.Top;
                            dialog.WindowStartupLocation = WindowStartupLocation.Manual;
                            dialog.Top = rect.Top + height / 2;
                            dialog.Left = rect.Left + width / 2;
                        }
                        // OwnerHandle makes the dialog modal to a native window that has no WPF
                        // Window object; without it (doNotLockParent) that window stays usable.
                        if (!doNotLockParent)
                            dialog.OwnerHandle = ptrObject.Value;

                    }
                    else if (controlObj != null)
                    {
                        dialog.Owner = controlObj;
                    }
                    return dialog;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown; control falls through to return null.
                Logger.LogError(ex, "[CreateWindowObject] Something went wrong {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
            }
            return null;
        }
        #endregion Private Methods
    }
}
