/*
 * Handles the two named IDE commands that set a tab's SQL comment. Status queries get the
 * supported and enabled flags, and execution is routed to CommandsImpl. The commands are
 * registered with the IDE during construction, unless VsVersion reports an extension host.
 * QueryStatus and Exec compare against the full prefixed names, while registration passes only the
 * short names.
 */
using System.Windows.Interop;
using EnvDTE;
using EnvDTE80;
using TabsStudioExt;

using System;
using AddinsCommon;

namespace TabsStudioSQLComment
{
    class Commands
    {
        ITabsStudioEngine engine;
        DTE2 dte;
        CommandsImpl commandsImpl;

        public Commands(ITabsStudioEngine engine_, DTE2 dte_, CommandsImpl commandsImpl_)
        {
            engine = engine_;
            dte = dte_;
            commandsImpl = commandsImpl_;

            if (!(new VsVersion(dte)).IsExtension())
            {
                RegisterCommands();
            }
        }


        public void QueryStatus(string CmdName, vsCommandStatusTextWanted NeededText,
                                ref vsCommandStatus StatusOption, ref object CommandText)
        {
            // Only status requests that want no text are answered. Requests for name or
            // description text, and null names, leave StatusOption untouched.
            if (NeededText != vsCommandStatusTextWanted.vsCommandStatusTextWantedNone || CmdName == null) return;

            if (CmdName == "TabsStudio.Connect.SetSQLComment" || CmdName == "TabsStudio.Connect.SetSQLCommentFromSelection")
            {
                StatusOption = (vsCommandStatus)SupportedAndEnabled();
            }
        }



        public void Exec(string CmdName, vsCommandExecOption ExecuteOption,
                         ref object VariantIn, ref object VariantOut, ref bool Handled)
        {
            // Handled starts false, so an unknown command or a non-default execute option returns
            // to the IDE as not handled.
            Handled = false;
            if (ExecuteOption != vsCommandExecOption.vsCommandExecOptionDoDefault || CmdName == null) return;

            if (CmdName == "TabsStudio.Connect.SetSQLComment")
            {
                commandsImpl.SetSQLComment();
                Handled = true;
            }

            if (CmdName == "TabsStudio.Connect.SetSQLCommentFromSelection")
            {
                commandsImpl.SetSQLCommentFromSelection();
                Handled = true;
            }
        }

        private void RegisterCommands()
        {
            // AddNamedCommand2 exists only on Commands2. If the cast fails, no commands are
            // registered.
            Commands2 commands = dte.Commands as Commands2;
            if (commands == null) return;

            RegisterCommand(commands, engine.GetAddIn(), "SetSQLComment", "Set SQL Comment", "Set SQL comment for the selected tab");
            RegisterCommand(commands, engine.GetAddIn(), "SetSQLCommentFromSelection", "Set SQL Comment from selection", "Set SQL comment for the selected tab from the text selection in the active document");
        }

        private void RegisterCommand(Commands2 commands, AddIn addin, string name, string buttonText, string tooltip)
        {
            try
            {
                object[] contextGuids = new object[] { };
                // The empty context array and the status from SupportedAndEnabled are passed in.
                // An ArgumentException, such as one for a name that is already registered, is
                // swallowed so that construction still completes.
                commands.AddNamedCommand2(addin, name, buttonText, tooltip, true, 36, ref contextGuids,
                                          SupportedAndEnabled(), (int)vsCommandStyle.vsCommandStylePictAndText,
                                          vsCommandControlType.vsCommandControlTypeButton);
            }
            catch (ArgumentException)
            {
            }
        }

        /// <summary>
        /// Combines the Supported and Enabled flags into an int, the form that both
        /// AddNamedCommand2 and the StatusOption cast take.
        /// </summary>
        private int SupportedAndEnabled()
        {
            return (int)(vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled);
        }
    }
}
