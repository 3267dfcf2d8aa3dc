/*
 * Builds the chain at package load in this order: services, then the add-in instance, then the
 * stub connection, then command routing. The add-in is therefore connected before any command can
 * reach it, and Close disconnects it.
 */
using Microsoft.VisualStudio.Shell;

namespace FenreRix.TabsStudioE
{
	class Controller
	{
		VSServices vs;
		Extensibility.IDTExtensibility2 addin;
		AddInStub vsAddInStub;
		CommandManager commandManager;

		public Controller( Package package )
		{
			vs = new VSServices( package ); 
			addin = AddinLoader.Load();
			vsAddInStub = new AddInStub( vs.GetDTE(), addin, package );
			vsAddInStub.Connected = true;
			commandManager = new CommandManager( addin as EnvDTE.IDTCommandTarget, vs );
		}

		public void Close()
		{
			vsAddInStub.Connected = false;
		}
	}
}
