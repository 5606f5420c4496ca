/*
 * Shows, hides or toggles a CytefenAdxOlForm from any thread. Each public method throws on a null
 * form, then runs its private worker through Invoke when InvokeRequired is true, or calls it
 * directly otherwise. The workers check Visible first, so showing a visible form or hiding a
 * hidden one does nothing. InvokeIfRequired applies the same pattern to any Control and Action.
 */
using System;
using JetBrains.Annotations;
using Microsoft.Toolkit.Diagnostics;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ADXTools;

public static class AdxOlFormVisibilityExtensions
{
    public static void ShowFormThreadSafe([NotNull] this CytefenAdxOlForm form)
    {
        if (form is null) { throw new ArgumentNullException(nameof(form)); }

        if (form.InvokeRequired)
        {
            form.Invoke(new Action<CytefenAdxOlForm>(ShowFormThreadUnsafe), form);
            // The return keeps the worker from running a second time on the calling thread after
            // Invoke.
            return;
        }

        ShowFormThreadUnsafe(form);
    }

    private static void ShowFormThreadUnsafe([NotNull] CytefenAdxOlForm form)
    {
        if (!form.Visible)
        {
            form.Show();
        }
    }

    public static void HideFormThreadSafe([NotNull] this CytefenAdxOlForm form)
    {
        if (form is null) { throw new ArgumentNullException(nameof(form)); }

        if (form.InvokeRequired)
        {
            form.Invoke(new Action<CytefenAdxOlForm>(HideFormThreadUnsafe), form);
            return;
        }

        HideFormThreadUnsafe(form);
    }

    private static void HideFormThreadUnsafe([NotNull] CytefenAdxOlForm form)
    {
        if (form.Visible)
        {
            form.Hide();
        }
    }

    public static void ToggleFormVisibilityThreadSafe([NotNull] this CytefenAdxOlForm form)
    {
        if (form is null) { throw new ArgumentNullException(nameof(form)); }

        if (form.InvokeRequired)
        {
            form.Invoke(new Action<CytefenAdxOlForm>(ToggleFormVisibilityThreadUnsafe), form);
            return;
        }

        ToggleFormVisibilityThreadUnsafe(form);
    }

    /// <summary>
    /// Visible is read on the form's own thread here, so the choice between hide and show matches
    /// the form's current state.
    /// </summary>
    private static void ToggleFormVisibilityThreadUnsafe([NotNull] CytefenAdxOlForm form)
    {
        if (form.Visible)
        {
            HideFormThreadUnsafe(form);
            return;
        }

        ShowFormThreadUnsafe(form);
    }

    public static void InvokeIfRequired([NotNull] this System.Windows.Forms.Control control, [NotNull] Action action)
    {
        // Both arguments are checked before the thread check, so a null fails on the calling
        // thread.
        Guard.IsNotNull(control, nameof(control));
        Guard.IsNotNull(action, nameof(action));

        if (control.InvokeRequired)
        {
            // Control.Invoke waits until the action has run on the control's thread, so this
            // method returns only after the action completes.
            control.Invoke(action);
            return;
        }

        action();
    }
}
