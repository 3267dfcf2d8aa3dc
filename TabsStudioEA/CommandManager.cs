/*
 * Routes the package's menu commands to the loaded add-in. The constructor registers one
 * MenuCommand for each ID in the command set. On a click, the command's DTE name is looked up by
 * set GUID and ID, rewritten into the add-in's naming and passed to IDTCommandTarget.Exec.
 * Exceptions are shown rather than thrown.
 */
using System;
using System.ComponentModel.Design;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;

namespace FenreRix.TabsStudioE
{
	class CommandManager
	{
		IDTCommandTarget addin;
		Commands2 commands;

		public CommandManager( IDTCommandTarget addin_ , VSServices vs )
		{
			addin = addin_;
			commands = vs.GetDTE().Commands as Commands2;
			
			for ( int i = PkgCmdIDList.firstAddinCommand; i <= PkgCmdIDList.lastAddinCommand; ++i )
			{
				// Copied on each iteration so that each lambda keeps its own ID instead of sharing
				// the loop variable.
				int commandID = i;
				CommandID menuCommandID = new CommandID( GuidList.guidTabsStudioECmdSet, commandID );
				MenuCommand menuItem = new MenuCommand( (s, a) => { ItemCallback( commandID ); }, menuCommandID );
				vs.GetMenuCommandService().AddCommand( menuItem );
			}
		}
		
		void ItemCallback( int commandID )
		{
			try
			{
				bool handled = false;
				var commandName = GetCommandName( commandID );
				// Example: TabsStudio.Foo becomes TabsStudio.Connect.Foo, and Foo also becomes
				// TabsStudio.Connect.Foo. Replace rewrites every occurrence of TabsStudio, not
				// just the first.
				var newCommandName = commandName.StartsWith("TabsStudio.") 
					? commandName.Replace( "TabsStudio", "TabsStudio.Connect" ) 
					: "TabsStudio.Connect." + commandName;
				object execInputs = null;
				object execOutputs = null;
				addin.Exec( newCommandName, vsCommandExecOption.vsCommandExecOptionDoDefault, 
					ref execInputs, 
					ref execOutputs, 
					ref handled );
			}
			catch ( Exception e )
			{
				ExceptionHandler.UnhandledException(e);
			}
		}

		string GetCommandName( int ID )
		{
			return commands.Item( GuidList.guidTabsStudioECmdSetString, ID ).Name;
		}
	}
}
